/*
 * Captures the inputs for building a photo book (title, member mapping, date range, and flags for
 * including observation titles and notes) in fields set once by the constructor.
 */
using System;
using System.Collections.Generic;

namespace Capture.Mobile.Services.LocalModels.PhotoBook
{
    public class CreateNewPhotoBook
    {
        public readonly string Title;
        /// <summary>
        /// Keyed by a member Guid, and any value may be null; the dictionary is stored as given and
        /// stays mutable.
        /// </summary>
        public readonly Dictionary<Guid, Guid?> MembersPhotoBookIds;
        /// <summary>
        /// The constructor does not compare DateFrom with DateTo.
        /// </summary>
        public readonly DateTime DateFrom;
        public readonly DateTime DateTo;
        public readonly bool IncludeObservationTitle;
        public readonly bool IncludeObservationNotes;
        public CreateNewPhotoBook(
            string title, 
            Dictionary<Guid, Guid?> membersPhotoBookIds, 
            DateTime dateFrom,
            DateTime dateTo, 
            bool includeObservationTitle, 
            bool includeObservationNotes)
        {
            Title = title;
            MembersPhotoBookIds = membersPhotoBookIds;
            DateFrom = dateFrom;
            DateTo = dateTo;
            IncludeObservationTitle = includeObservationTitle;
            IncludeObservationNotes = includeObservationNotes;
        }
    }
}
