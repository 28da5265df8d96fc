/*
 * Carries a report for migration with its type, ownership, flags, name-value filters and featured
 * entries.
 */
using System;
using System.Collections.Generic;
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Shared.MigrationModels
{
    public class ReportMigrate
    {
        public Guid ReportId { get; set; }
        public ReportType ReportType { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime? DateUpdated { get; set; }
        public Guid OrganisationId { get; set; }
        public Guid UserId { get; set; }
        /// <summary>
        /// MemberId is nullable, so a report need not name a member.
        /// </summary>
        public Guid? MemberId { get; set; }
        public bool IsViewed { get; set; }
        public bool IsEnabled { get; set; }
        public bool ShareWithProxies { get; set; }

        public List<ReportFilter> ReportFilters { get; set; }
        public List<FeaturedReport> FeaturedReports { get; set; }
	}

    /// <summary>
    /// Filter names and values are plain strings, not typed values.
    /// </summary>
    public class ReportFilter
    {
        public string FilterName { get; set; }
        public string FilterValue {get; set; }
    }

    /// <summary>
    /// Same shape as FeaturedPost, keyed by report id instead of post id.
    /// </summary>
    public class FeaturedReport
    {
        public Guid ReportId { get; set; }
        public Guid ProxyId { get; set; }
        public Guid UserId { get; set; }
        public bool IsFavourite { get; set; }
    }
}
