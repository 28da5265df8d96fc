/*
 * Holds one post's state for data binding. Each property setter compares the incoming value with
 * its backing field and, only when they differ, stores it and raises PropertyChanged with the
 * property's name, so bound views refresh only on real changes. Strings, Guids, enums, numbers and
 * dates are compared by value. The Equals call used for the lists, dictionary and observable
 * collections sees only instance identity, so changing their contents raises nothing. The
 * constructor sets the starting workflow status and creates a resource lookup, which the two
 * sharing-label methods use to turn the selected publish option into localised text next to the
 * group and employee lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using WELVOTO.Mobile.Core.Localisation;
using Capture.Mobile.Shared.ReadModels;
using WELVOTO.Mobile.Models.BaseClasses;
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.ViewModels
{
	public class Post : BaseViewModel
	{
		#region "Properties"

        public string Title
        {
	        get => _title;
	        set
	        {
		        // Strings are compared with OrdinalIgnoreCase, so a change of case alone is
		        // dropped: setting "Report" when the title is "REPORT" keeps "REPORT" and raises
		        // nothing. Every string property in this class follows the same rule, while null
		        // and an empty string still count as different.
		        if (string.Equals(_title, value, StringComparison.OrdinalIgnoreCase )) return;
		        _title = value;
		        RaisePropertyChanged("Title");
	        }
        }

        public Guid Id
        {
	        get => _id;
	        set
	        {
		        // Guid comparison is by value, so assigning an equal Guid taken from another
		        // object is treated as no change.
		        if (_id == value) return;
		        _id = value;
		        RaisePropertyChanged("Id");
	        }
        }

        public Guid CreatedByUserId
        {
	        get => _createdByUserId;
	        set
	        {
		        if (_createdByUserId == value) return;
		        _createdByUserId = value;
		        RaisePropertyChanged("CreatedByUserId");
	        }
        }

        public DateTime DateCreated
        {
	        get => _dateCreated;
	        set
	        {
		        // DateTime.Equals compares only ticks, so a value that differs from the stored one
		        // just in Kind, such as local versus UTC with the same clock reading, counts as
		        // unchanged and is not stored.
		        if (DateTime.Equals(_dateCreated, value)) return;
		        _dateCreated = value;
		        RaisePropertyChanged("DateCreated");
	        }
        }

        public DateTime DateRecorded
        {
	        get => _dateRecorded;
	        set
	        {
		        if (DateTime.Equals(_dateRecorded, value)) return;
		        _dateRecorded = value;
		        RaisePropertyChanged("DateRecorded");
	        }
        }

        public FormattedString FormattedSummaryText
        {
	        get => _formattedSummaryText;
	        set
	        {
		        if (Equals(_formattedSummaryText, value)) return;
		        _formattedSummaryText = value;
		        RaisePropertyChanged("FormattedSummaryText");
	        }
        }

        public string Notes
        {
	        get => _notes;
	        set
	        {
		        if (string.Equals(_notes, value, StringComparison.OrdinalIgnoreCase)) return;
		        _notes = value;
		        RaisePropertyChanged("Notes");
	        }
        }

        public ObservableCollection<Artifact> Artifacts
        {
	        get => _localArtifacts;
	        set
	        {
		        // For ObservableCollection this Equals is reference identity, so only assigning a
		        // different instance notifies; items added to the existing collection surface only
		        // through the collection's own change events.
		        if (Equals(_localArtifacts, value)) return;
		        _localArtifacts = value;
		        RaisePropertyChanged("Artifacts");
	        }
        }

        public List<MemberSummary> Members
        {
	        get => _members;
	        set
	        {
		        // For List instances Equals is reference identity: mutating the current list in
		        // place raises no Members change, so assign a new list when bound views must
		        // refresh.
		        if (Equals(_members, value)) return;
		        _members = value;
		        RaisePropertyChanged("Members");
	        }
        }

        public List<Achievement> Achievements
        {
	        get => _achievements;
	        set
	        {
		        if (Equals(_achievements, value)) return;
		        _achievements = value;
		        RaisePropertyChanged("Achievements");
	        }
        }

        public Dictionary<Guid, string> TaggedUsers
        {
	        get => _taggedUsers;
	        set
	        {
		        // Same identity rule for the dictionary: adding a tagged user to the existing
		        // instance does not notify, while a new dictionary with the same entries does.
		        if (Equals(_taggedUsers, value)) return;
		        _taggedUsers = value;
		        RaisePropertyChanged("TaggedUsers");
	        }
        }

        public List<Guid> LinkedPostGuids
        {
	        get => _linkedPostGuids;
	        set
	        {
		        if (Equals(_linkedPostGuids, value)) return;
		        _linkedPostGuids = value;
		        RaisePropertyChanged("LinkedPostGuids");
	        }
        }

        public EmployeePublishOption SelectedEmployeePublishOption
        {
	        get => _selectedEmployeePublishOption;
	        set
	        {
		        // Enum values compare by value, so reassigning the current option is ignored.
		        if (_selectedEmployeePublishOption == value) return;
		        _selectedEmployeePublishOption = value;
		        RaisePropertyChanged("SelectedEmployeePublishOption");
	        }
        }

        public List<GroupSummary> SharedWithEmployeesGroups
        {
	        get => _sharedWithEmployeesGroups;
	        set
	        {
		        if (Equals(_sharedWithEmployeesGroups, value)) return;
		        _sharedWithEmployeesGroups = value;
		        RaisePropertyChanged("SharedWithEmployeesGroups");
	        }
        }

        public List<OrganisationRole> SharedWithEmployeesWithRole
        {
	        get => _sharedWithEmployeesWithRole;
	        set
	        {
		        if (Equals(_sharedWithEmployeesWithRole, value)) return;
		        _sharedWithEmployeesWithRole = value;
		        RaisePropertyChanged("SharedWithEmployeesWithRole");
	        }
        }

        public List<EmployeeSummary> SharedEmployeeSummaries
        {
	        get => _sharedEmployeeSummaries;
	        set
	        {
		        if (Equals(_sharedEmployeeSummaries, value)) return;
		        _sharedEmployeeSummaries = value;
		        RaisePropertyChanged("SharedEmployeeSummaries");
	        }
        }

        public ObservableCollection<Comment> Comments
        {
	        get => _comments;
	        set
	        {
		        if (Equals(_comments, value)) return;
		        _comments = value;
		        RaisePropertyChanged("Comments");
	        }
        }

        public PostWorkflowStatus WorkflowStatus
        {
	        get => _workflowStatus;
	        set
	        {
		        // The constructor's initial ActionRequired assignment also passes through this
		        // check.
		        if (_workflowStatus == value) return;
		        _workflowStatus = value;
		        RaisePropertyChanged("WorkflowStatus");
	        }
        }

        public string CreatedByUserDisplayName
        {
	        get => _createdByUserDisplayName;
	        set
	        {
		        if (string.Equals(_createdByUserDisplayName, value, StringComparison.OrdinalIgnoreCase)) return;
		        _createdByUserDisplayName = value;
		        RaisePropertyChanged("CreatedByUserDisplayName");
	        }
        }

        public string NextSteps
        {
	        get => _nextSteps;
	        set
	        {
		        if (string.Equals(_nextSteps, value, StringComparison.OrdinalIgnoreCase)) return;
		        _nextSteps = value;
		        RaisePropertyChanged("NextSteps");
	        }
        }

        public List<ProxyPublishOption> ProxyPublishOptions
        {
	        get => _proxyPublishOptions;
	        set
	        {
		        if (Equals(_proxyPublishOptions, value)) return;
		        _proxyPublishOptions = value;
                RaisePropertyChanged("ProxyPublishOptions");
	        }
        }

        public Avatar ProfileAvatar
        {
	        get => _profileAvatar;
	        set
	        {
		        if (Equals(_profileAvatar, value)) return;
		        _profileAvatar = value;
		        RaisePropertyChanged("ProfileAvatar");
	        }
        }

        public string Initials
        {
	        get => _initials;
	        set
	        {
		        if (string.Equals(_initials, value, StringComparison.OrdinalIgnoreCase)) return;
		        _initials = value;
		        RaisePropertyChanged("Initials");
	        }
        }

        public ImageSource LikeIcon
        {
	        get => _likeIcon;
	        set
	        {
                if (Equals(_likeIcon, value)) return;
		        _likeIcon = value;
		        RaisePropertyChanged("LikeIcon");
	        }
        }

        public string AvatarBackground
        {
	        get => _avatarBackground;
	        set
	        {
		        if (string.Equals(_avatarBackground, value, StringComparison.OrdinalIgnoreCase)) return;
		        _avatarBackground = value;
		        RaisePropertyChanged("AvatarBackground");
	        }
        }

        public bool CreatedByProxy
        {
	        get => _createdByProxy;
	        set
	        {
		        if (_createdByProxy == value) return;
		        _createdByProxy = value;
		        RaisePropertyChanged("CreatedByProxy");
	        }
        }

        public Guid? ConvertedToEmployeePostByUserId
        {
	        get => _convertedToEmployeePostByUserId;
	        set
	        {
		        // The static Equals on the boxed nullable treats two nulls as equal and otherwise
		        // compares the Guids by value, so null to null and id to the same id both raise
		        // nothing.
		        if (Equals(_convertedToEmployeePostByUserId, value)) return;
		        _convertedToEmployeePostByUserId = value;
		        RaisePropertyChanged("ConvertedToEmployeePostByUserId");
	        }
        }

        public int PendingUploads
        {
	        get => _pendingUploads;
	        set
	        {
		        if (_pendingUploads == value)
		        {
			        return;
		        }
		        _pendingUploads = value;
		        RaisePropertyChanged("PendingUploads");
	        }
        }

        public int PendingOperations
        {
	        get => _pendingOperations;
	        set
            {
		        if (_pendingOperations == value) return;
		        _pendingOperations = value;
                RaisePropertyChanged("PendingOperations");
	        }
        }

        public double UploadProgress
        {
            get => _uploadProgress;
            set
            {
                // This uses exact double equality: setting 0.5 again is ignored, but NaN never
                // equals itself, so assigning NaN stores it and raises a change on every call.
                if (_uploadProgress == value) return;
                _uploadProgress = value;
                RaisePropertyChanged("UploadProgress");
            }
        }


        public List<Guid> UserLikes
        {
            get => _userLikes;
            set
            {
                if (Equals(_userLikes, value)) return;
                _userLikes = value;
                RaisePropertyChanged("UserLikes");
            }
        }

        #endregion

        /// <summary>
        /// The field initialiser runs before the constructor body, so LikeIcon returns the shared
        /// like image from creation until a different source is assigned.
        /// </summary>
        ImageSource _likeIcon = Common.ResourceImage.LikeIcon;
        string _title;
        Guid _id;
        Guid _createdByUserId;
        DateTime _dateCreated;
        DateTime _dateRecorded;
        FormattedString _formattedSummaryText;
        string _notes;
        ObservableCollection<Artifact> _localArtifacts;
        List<MemberSummary> _members;
        List<Achievement> _achievements;
        Dictionary<Guid, string> _taggedUsers;
        List<Guid> _linkedPostGuids;
        EmployeePublishOption _selectedEmployeePublishOption;
        List<GroupSummary> _sharedWithEmployeesGroups;
        List<OrganisationRole> _sharedWithEmployeesWithRole;
        List<EmployeeSummary> _sharedEmployeeSummaries;
        ObservableCollection<Comment> _comments;
        PostWorkflowStatus _workflowStatus;
        string _createdByUserDisplayName;
        string _nextSteps;
        List<ProxyPublishOption> _proxyPublishOptions;
        Avatar _profileAvatar;
        string _initials;
        string _avatarBackground;
        bool _createdByProxy;
        Guid? _convertedToEmployeePostByUserId;
        /// <summary>
        /// Set only in the constructor and read by both label methods, which use the enum member
        /// name of SelectedEmployeePublishOption as the resource key.
        /// </summary>
        readonly IResourceContainer _resourceContainer;
        int _pendingUploads;
        int _pendingOperations;
        double _uploadProgress;
        List<Guid> _userLikes;

	    /// <summary>
	    /// Default constructor
	    /// </summary>
	    public Post()
	    {
		    //initiate enum values
		    WorkflowStatus = PostWorkflowStatus.ActionRequired;
		    // Resources are looked up in the AppResources set of the assembly holding App. Both
		    // label methods dereference this container, so without it their first GetString call
		    // would fail.
		    _resourceContainer = new ResourceContainer(typeof(App), "Capture.Mobile.Resx.AppResources");
        }

	    /// <summary>
	    /// Builds the long label. AllEmployees or NoEmployees give one localised word; otherwise group
	    /// names and then employee names are joined with ", ". Returns an empty string when neither
	    /// list has content.
	    /// </summary>
	    public string GetFullSharedLabelText()
	    {
		    // Get full length text label with all group names or employee names
		    var label = string.Empty;
		    
		    // First check EmployeePublishOption
		    if (SelectedEmployeePublishOption == EmployeePublishOption.AllEmployees || SelectedEmployeePublishOption == EmployeePublishOption.NoEmployees)
		    {
			    // The enum name, such as "AllEmployees", is the resource key, so the label is
			    // "Shared With " plus that localised text, and any group or employee lists are
			    // ignored.
			    label = "Shared With " + _resourceContainer.GetString(SelectedEmployeePublishOption.ToString());
		    }
		    else
		    {
			    // Then check for groups
                if (SharedWithEmployeesGroups != null && SharedWithEmployeesGroups.Any())
                {
                    // label is empty here, so this yields "Shared With " plus the group names.
                    label = "Shared With " +
                             string.Join(", ", SharedWithEmployeesGroups.Select(x => x.GroupName));
                }

                // Then check for a list of employees
                if (SharedEmployeeSummaries != null && SharedEmployeeSummaries.Any())
                {
                    // This extends any group label, so with groups A and employee B the result is
                    // "Shared With A, B".
                    label = (label.Length > 0 ? label + ", " : "Shared With ") +
                            string.Join(", ", SharedEmployeeSummaries.Select(x => x.DisplayName));
                }
            }

		    // Empty only when the option is neither AllEmployees nor NoEmployees and both lists
		    // are null or empty. Outside those two options the option value is not consulted, so
		    // both lists contribute whichever other option is selected.
		    return label;
	    }

	    /// <summary>
	    /// Always starts with "Shared With " and the localised text for the option's name, then
	    /// appends a count in parentheses only when the option and its matching list agree; with
	    /// EmployeesInGroup and three groups the text ends in " (3)".
	    /// </summary>
	    public string GetShortSharedLabelText()
	    {
		    // Get short length text label, with just highlighting number of groups or employees
		    var label = "Shared With " + _resourceContainer.GetString(SelectedEmployeePublishOption.ToString());
		    
		    // A non-empty group list is counted only under EmployeesInGroup; with any other
		    // option, or a null or empty list, the label stays without a count.
		    if (SelectedEmployeePublishOption == EmployeePublishOption.EmployeesInGroup && SharedWithEmployeesGroups != null && SharedWithEmployeesGroups.Any())
		    {
			    label = $"{label} ({SharedWithEmployeesGroups.Count})";
		    }

		    // The option holds a single value, so at most one of these two checks passes and at
		    // most one count is appended.
		    if (SelectedEmployeePublishOption == EmployeePublishOption.IndividualEmployees && SharedEmployeeSummaries != null && SharedEmployeeSummaries.Any())
		    {
			    label = $"{label} ({SharedEmployeeSummaries.Count})";
		    }
		    // Unlike the full label, this result is never empty, since the "Shared With " prefix
		    // is kept even when both lists are null.
		    return label;
	    }
    }
}
