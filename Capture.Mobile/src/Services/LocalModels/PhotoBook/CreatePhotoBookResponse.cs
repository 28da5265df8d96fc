/*
 * Reports a photo book creation as settable properties: member ids, book id, a success flag and a
 * message.
 */
using System;
using System.Collections.Generic;

namespace Capture.Mobile.Services.LocalModels.PhotoBook
{
    public class CreatePhotoBookResponse
    {
        public List<Guid> MemberIds { get; set; }
        public Guid PhotoBookId { get; set; }
        public bool Success { get; set; }
        public string Message { get; set; }   
    }
}
