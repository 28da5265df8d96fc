/*
 * Holds the full read model of a post: its content, artifacts, tagged members and groups,
 * comments, achievements and who it is shared with. Three properties are derived from others:
 * DateRecorded falls back to DateCreated, and the two share-with-all flags read and write the
 * employee and proxy publish options, so setting a flag overwrites those options.
 */
using System;
using System.Collections.Generic;
using WELVOTO.Mobile.Models.Transport;
using Capture.Mobile.Shared.Enums;
using System.Linq;

namespace Capture.Mobile.Shared.ReadModels
{
    public class PostDetail : IStatefulItem
    {
        public PostDetail()
        {

        }

        public Guid Id { get; set; }
        public string Title { get; set; }
        public string Notes { get; set; }
        public List<ArtifactSummary> Artifacts { get; set; }
        public string Targets { get; set; }
        public DateTime DateCreated { get; set; }

        /// <summary>
        /// new DateTime() equals DateTime.MinValue, used as the mark of an unset recorded date.
        /// </summary>
        private static readonly DateTime defaultDate = new DateTime();
        private DateTime _dateRecorded;
        public DateTime DateRecorded
        {
            get
            {
                // If the recorded date was never set, or was set to MinValue, DateCreated is
                // returned instead; if that is also unset the result is MinValue.
                if (_dateRecorded == defaultDate)
                    return this.DateCreated;
                else
                    return _dateRecorded;
            }
            set
            {
                _dateRecorded = value;
            }
        }

        public Guid CreatedByUserId { get; set; }
        public string CreatedByUserDisplayName { get; set; }
        public PostType Type { get; set; }
        public PostWorkflowStatus WorkflowStatus { get; set; }
        public Dictionary<Guid, string> Members { get; set; }
        public Dictionary<Guid, string> Groups { get; set; }
        public List<Comment> Comments { get; set; }
        public List<Guid> LinkedObservations { get; set; }
        public string NextSteps { get; set; }
        public List<string> SharedWith { get; set; }
        public EmployeePublishOption EmployeePublishOption { get; set; }
        public List<ProxyPublishOption> ProxyPublishOptions { get; set; }
        public bool ShareWithAllProxies
        {
            get
            {
                // A null list counts as not shared; AllProxies anywhere in the list makes this
                // true.
                if (ProxyPublishOptions != null && ProxyPublishOptions.Contains(ProxyPublishOption.AllProxies))
                    return true;
                return false;
            }
            set
            {
                // Replaces the whole list with one entry, so any other proxy options are dropped.
                if (value)
                    ProxyPublishOptions = new List<ProxyPublishOption>() { ProxyPublishOption.AllProxies };
                else
                    ProxyPublishOptions = new List<ProxyPublishOption>() { ProxyPublishOption.NoProxies };
            }
        }
        public bool ShareWithAllEmployees
        {
            get
            {
                if (EmployeePublishOption == EmployeePublishOption.AllEmployees)
                    return true;
                return false;
            }
            set
            {
                // Only true changes state; assigning false leaves EmployeePublishOption as it was,
                // so ShareWithAllEmployees may still read true.
                if (value)
                    EmployeePublishOption = EmployeePublishOption.AllEmployees;
            }
        }
        /// <summary>
        /// Lists of employee and employee group ids; nothing here keeps them in step with
        /// EmployeePublishOption.
        /// </summary>
        public List<Guid> EmployeesToShareWith { get; set; }
        public List<Guid> EmployeeGroupsToShareWith { get; set; }

        public List<AchievementSummary> Achievements { get; set; }
        public Guid OrganisationId { get; set; }
        public UserSummary UserSummary { get; set; }
        public bool ExcludeFromReports { get; set; }
        public bool CreatedByProxy { get; set; }
        public Guid? ConvertedToEmployeePostByUserId { get; set; }
        public bool ConvertedToTeacher { get; set; }
        public Avatar CreatedByUserAvatar { get; set; }
        public List<Guid> UserLikes { get; set; }
        public bool SharedWithOrganisation { get; set; }
        public bool SharedPublicly { get; set; }
    }

    /// <summary>
    /// Pairs a post id with employees given as int keys and string labels.
    /// </summary>
    public class PublishOptions
    {
        public Guid PostId { get; set; }
        public List<KeyValuePair<int, string>> Employees { get; set; }
    }
}
