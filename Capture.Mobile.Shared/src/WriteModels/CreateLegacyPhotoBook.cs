/*
 * Carries a single-member photo book request. The date bounds are optional, and the two include
 * flags default to false.
 */
using System;

namespace Capture.Mobile.Shared.WriteModels
{
    public class CreateLegacyPhotoBook
    {
        public Guid Id { get; set; }

        public Guid MemberId { get; set; }
        
        public string Title { get; set; }
        
        public DateTime? DateFrom { get; set; }
        
        public DateTime? DateTo { get; set; }
        
        public bool IncludeObservationTitle { get; set; }
        
        public bool IncludeObservationNotes { get; set; }
    }
}
