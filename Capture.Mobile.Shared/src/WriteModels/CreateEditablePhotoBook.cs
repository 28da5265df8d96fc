/*
 * Carries the options for an editable photo book. MemberIds is null until it is assigned. The two
 * dates are nullable, so either end of the range may be left open. The four booleans are display
 * switches that default to false.
 */
using System;
using System.Collections.Generic;

using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Shared.WriteModels
{
    public class CreateEditablePhotoBook
    {
        public Guid Id { get; set; }

        public PhotoBookType PhotoBookType { get; set; }

        public List<Guid> MemberIds { get; set; }

        public string Title { get; set; }

        public DateTime? DateFrom { get; set; }

        public DateTime? DateTo { get; set; }

        public bool DisplayFavouritePostsOnly { get; set; }

        public bool DisplayPostTitles { get; set; }

        public bool DisplayPostNotes { get; set; }

        public bool CropPostImages { get; set; }
    }
}
