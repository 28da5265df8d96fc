/*
 * Record of one qualification: creation and award dates, an optional expiry, title, description,
 * attachments and a deleted flag. IsExpired is a stored value and is not derived from DateExpires
 * here. Attachments starts as an empty list.
 */
using Capture.Mobile.Shared.ReadModels;
using WELVOTO.Mobile.Models.Transport;
using System;
using System.Collections.Generic;

namespace Capture.Mobile.Shared.ReadModels
{
    public class EmployeeQualification : IStatefulItem
    {
        public Guid Id { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateAwarded { get; set; }
        public DateTime? DateExpires { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public List<ArtifactSummary> Attachments { get; set; } = new List<ArtifactSummary>();
        public bool IsDeleted { get; set; }
        public bool IsExpired { get; set; }
    }
}
