/*
 * Carries a post for migration with its authorship, dates, visibility flags and the achievements,
 * tagged children and employees, and featured entries attached to it.
 */
using System;
using System.Collections.Generic;
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Shared.MigrationModels
{
    public class PostMigrate
    {
        public Guid Id { get; set; }
        public Guid OrganisationId { get; set; }
        public Guid CreatedByUserId { get; set; }
        public string Title { get; set; }
        public string Notes { get; set; }
        public string NextSteps { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateRecorded { get; set; }
        /// <summary>
        /// DateUpdated is nullable, while creation and recording dates must be set.
        /// </summary>
        public DateTime? DateUpdated { get; set; }
        public PostType Type { get; set; }
        public bool IsActive { get; set; }
        public bool ReportReady { get; set; }
        public bool IsProxyPost { get; set; }
        /// <summary>
        /// Nullable, so this flag can be left unset as well as true or false.
        /// </summary>
        public bool? ProxyPostIsViewedByEmployee { get; set; }
        public Guid? ConvertedToEmployeePostByUserId { get; set; }
        public bool ShareWithParent { get; set; }

        public List<Achievement> Achievements { get; set; }
        public List<Guid> TaggedChildren { get; set; }
        public List<Guid> TaggedEmployees { get; set; }
        public List<FeaturedPost> FeaturedPosts { get; set; }
    }

    /// <summary>
    /// Links a post to one target and the attainment reached against it.
    /// </summary>
    public class Achievement
    {
        public Guid TargetId { get; set; }
        public Guid AttainmentId { get; set; }
    }

    /// <summary>
    /// Marks a post as featured for a proxy and a user, optionally as a favourite.
    /// </summary>
    public class FeaturedPost
    {
        public Guid PostId { get; set; }
        public Guid ProxyId { get; set; }
        public Guid UserId { get; set; }
        public bool IsFavourite { get; set; }
    }
}
