/*
 * Holds a new message's id, its type and its creation time.
 */
using System;

using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Shared.WriteModels
{
    public class CreateMessageRequest
    {
        public Guid MessageId { get; set; }

        public MessageType MessageType { get; set; }
        
        public DateTime DateCreated { get; set; }
    }
}
