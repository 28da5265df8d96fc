/*
 * Holds one post's display state for a bound view, and each property raises PropertyChanged only
 * when an assignment changes its value. The constructor subscribes the object to its own event, so
 * a change to any property, not only WorkflowStatus, re-derives BackgroundColor: white when the
 * status is Published, light grey otherwise. Setting BackgroundColor raises the event again and
 * re-enters that handler, which assigns the same colour, so the setter's equality check ends the
 * recursion. Arrays and collections are tracked by reference: replacing one raises an event, but
 * editing its contents does not.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Capture.Mobile.Common;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using Xamarin.Forms;

namespace Capture.Mobile.ViewModels
{
    /// <summary>
    /// Implements INotifyPropertyChanged by hand; OnPropertyChanged is protected, so a subclass can
    /// raise notifications, and any it raises also pass through the BackgroundColor handler.
    /// </summary>
    public class PostSummary : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields, each written only by its own property's setter; until a caller assigns,
        /// they hold type defaults, and no event fires for those.
        /// </summary>
        Guid _id;
        DateTime _created;
        DateTime _dateRecorded;
        Guid _createdByUserId;
        string _avatarBackground;
        ImageSource _userAvatar;
        FormattedString _formattedSummaryText;
        string _notes;
        ArtifactSummary[] _artifacts;
        int _artifactMoreCount;
        Achievement[] _achievements;
        int _achievementMoreCount;
        bool _achievementsEnabled;
        bool _extraInfo;
        double _artifactsAndAchievementsHeightRequest;
        int _commentCount;
        PostWorkflowStatus _workflowStatus;
        Color _backgroundColor;
        List<Guid> _linkedPosts;
        string _nextSteps;
        bool _createdByProxy;
        Guid? _convertedToEmployeePostByUserId;
        List<MemberSummary> _memberSummaries;
        ObservableCollection<Guid> _userLikes;
        bool _displayActionBar;
        /// <summary>
        /// Starts as the shared like icon resource; the initializer bypasses the setter, so
        /// listeners get no notification for this first value.
        /// </summary>
        ImageSource _likeIcon = ResourceImage.LikeIcon;
        int _pendingOperationCount;
        int _pendingUploads;
        int _pendingOperations;
        double _uploadProgress;
        Avatar _profileAvatar;
        string _initials;
        bool _diagnosticSynced;
        string _diagnosticInfo;

        /// <summary>
        /// Subscribing here, before any property is set, puts this object first in the invocation
        /// list, ahead of any listener a view attaches later. BackgroundColor keeps its struct
        /// default until the first property change runs the handler.
        /// </summary>
        public PostSummary()
        {
            PropertyChanged += PostSummary_PropertyChanged;
        }

        /// <summary>
        /// Ignores which property changed and recomputes from WorkflowStatus every time. Trace for
        /// an outside BackgroundColor = Red while Published: the setter stores Red and raises, this
        /// handler assigns White, which differs, so White is stored and raised, the handler assigns
        /// White again and the setter returns early; listeners see Red, then White, and White
        /// remains.
        /// </summary>
        void PostSummary_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Published gives white. Every other status, including a newly added enum value,
            // falls through to light grey.
            if(WorkflowStatus == PostWorkflowStatus.Published )
            {
                BackgroundColor = Color.White;
            }
            else
            {
                BackgroundColor = Color.LightGray;
            }
        }

        public Guid Id
        {
            get { return _id; }
            set
            {
                // Guid compares by value, so reassigning an equal Guid raises nothing; every
                // setter here follows this compare, return-early, store, then notify order.
                if (_id == value)
                    return;

                _id = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Id)));
            }
        }

        public DateTime Created
        {
            get { return _created; }
            set
            {
                // DateTime.Equals compares ticks only, so a value that differs just in Kind, such
                // as Utc versus Local with the same ticks, counts as equal and raises no event.
                if (DateTime.Equals(_created, value))
                    return;

                _created = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Created)));
            }
        }

        public int PendingOperationCount
        {
            get { return _pendingOperationCount; }
            set
            {
                // No range check: a negative count is stored and announced like any other value.
                if (_pendingOperationCount == value)
                    return;

                _pendingOperationCount = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(PendingOperationCount)));
            }
        }

        public DateTime DateRecorded
        {
            get { return _dateRecorded; }
            set
            {
                // Same tick-only comparison as Created.
                if (DateTime.Equals(_dateRecorded, value))
                    return;

                _dateRecorded = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DateRecorded)));
            }
        }

        public Guid CreatedByUserId
        {
            get { return _createdByUserId; }
            set
            {
                if (_createdByUserId == value)
                    return;

                _createdByUserId = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CreatedByUserId)));
            }
        }

        public string AvatarBackground
        {
            get { return _avatarBackground; }
            set
            {
                // Ordinal comparison is case-sensitive and treats null and empty as different, so
                // switching from null to "" raises a notification.
                if (string.Equals(_avatarBackground, value, StringComparison.Ordinal))
                    return;

                _avatarBackground = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AvatarBackground)));
            }
        }

        public ImageSource UserAvatar
        {
            get { return _userAvatar; }
            set
            {
                // Static object.Equals returns true for two nulls and otherwise defers to
                // ImageSource's own Equals, which is reference identity unless that type overrides
                // it.
                if (Equals(_userAvatar, value))
                    return;

                _userAvatar = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(UserAvatar)));
            }
        }

        public FormattedString FormattedSummaryText
        {
            get { return _formattedSummaryText; }
            set
            {
                if (Equals(_formattedSummaryText, value))
                    return;

                _formattedSummaryText = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(FormattedSummaryText)));
            }
        }

        public string Notes
        {
            get { return _notes; }
            set
            {
                if (string.Equals(_notes, value, StringComparison.Ordinal))
                    return;

                _notes = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Notes)));
            }
        }

        public ArtifactSummary[] Artifacts
        {
            get { return _artifacts; }
            set
            {
                // Arrays compare by reference: writing into an element of the current array raises
                // nothing, while assigning a new array with identical contents raises an event.
                if (Equals(_artifacts, value))
                    return;

                _artifacts = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Artifacts)));
            }
        }

        /// <summary>
        /// Stored independently of Artifacts; nothing in this class derives it from the array
        /// length.
        /// </summary>
        public int ArtifactMoreCount
        {
            get { return _artifactMoreCount; }
            set
            {
                if (_artifactMoreCount == value)
                    return;

                _artifactMoreCount = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ArtifactMoreCount)));
            }
        }

        public Achievement[] Achievements
        {
            get { return _achievements; }
            set
            {
                if (Equals(_achievements, value))
                    return;

                _achievements = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Achievements)));
            }
        }

        public int AchievementMoreCount
        {
            get { return _achievementMoreCount; }
            set
            {
                if (_achievementMoreCount == value)
                    return;

                _achievementMoreCount = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AchievementMoreCount)));
            }
        }

        public bool AchievementsEnabled
        {
            get { return _achievementsEnabled; }
            // Only code in this assembly can assign this property; elsewhere it is read-only.
            internal set
            {
                if (_achievementsEnabled == value)
                    return;

                _achievementsEnabled = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AchievementsEnabled)));
            }
        }

        public bool ExtraInfo
        {
            get { return _extraInfo; }
            set
            {
                if (_extraInfo == value)
                    return;

                _extraInfo = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ExtraInfo)));
            }
        }

        public double ArtifactsAndAchievementsHeightRequest
        {
            get { return _artifactsAndAchievementsHeightRequest; }
            set
            {
                // Plain == on doubles: NaN never equals itself, so assigning NaN raises an event
                // every time, and values that differ only by rounding count as changes.
                if (_artifactsAndAchievementsHeightRequest == value)
                    return;

                _artifactsAndAchievementsHeightRequest = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ArtifactsAndAchievementsHeightRequest)));
            }
        }

        public int CommentCount
        {
            get { return _commentCount; }
            set
            {
                if (_commentCount == value)
                    return;

                _commentCount = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CommentCount)));
            }
        }

        /// <summary>
        /// Trace of a change to Published from another status: the setter raises WorkflowStatus,
        /// the self-handler runs first and sets BackgroundColor to White, and that nested
        /// notification reaches every listener before they receive the WorkflowStatus notification
        /// itself.
        /// </summary>
        public PostWorkflowStatus WorkflowStatus
        {
            get { return _workflowStatus; }
            set
            {
                if (_workflowStatus == value)
                    return;

                _workflowStatus = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(WorkflowStatus)));
            }
        }

        public Color BackgroundColor
        {
            get { return _backgroundColor; }
            set
            {
                // Written by the self-handler after every notification, so a value assigned from
                // outside is at once replaced by the status-derived colour.
                if (_backgroundColor == value)
                    return;

                _backgroundColor = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(BackgroundColor)));
            }
        }

        public List<Guid> LinkedPosts
        {
            get { return _linkedPosts; }
            set
            {
                // List compares by reference, so Add or Remove on the current list raises no
                // notification.
                if (Equals(_linkedPosts, value))
                    return;

                _linkedPosts = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LinkedPosts)));
            }
        }

        public string NextSteps
        {
            get { return _nextSteps; }
            set
            {
                if (string.Equals(_nextSteps, value, StringComparison.Ordinal))
                    return;

                _nextSteps = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(NextSteps)));
            }
        }

        public bool CreatedByProxy
        {
            get { return _createdByProxy; }
            set
            {
                if (_createdByProxy == value)
                    return;

                _createdByProxy = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CreatedByProxy)));
            }
        }

        public Guid? ConvertedToEmployeePostByUserId
        {
            get { return _convertedToEmployeePostByUserId; }
            set
            {
                // Nullable.Equals treats two nulls as equal and null versus any Guid as different,
                // so clearing a set value raises an event.
                if (Nullable.Equals(_convertedToEmployeePostByUserId, value))
                    return;

                _convertedToEmployeePostByUserId = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ConvertedToEmployeePostByUserId)));
            }
        }

        public List<MemberSummary> MemberSummaries
        {
            get { return _memberSummaries; }
            set
            {
                if (Equals(_memberSummaries, value))
                    return;

                _memberSummaries = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(MemberSummaries)));
            }
        }

        public ObservableCollection<Guid> UserLikes
        {
            get { return _userLikes; }
            set
            {
                // Adding or removing likes raises CollectionChanged on the collection itself, not
                // PropertyChanged here, so such edits do not re-run the BackgroundColor handler;
                // only assigning a different instance does.
                if (Equals(_userLikes, value))
                    return;

                _userLikes = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(UserLikes)));
            }
        }

        public bool DisplayActionBar
        {
            get { return _displayActionBar; }
            set
            {
                if (_displayActionBar == value)
                    return;

                _displayActionBar = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DisplayActionBar)));
            }
        }

        public ImageSource LikeIcon 
        { 
            get
            {
                return _likeIcon;
            }
            set
            {
                if (Equals(_likeIcon, value))
                    return;

                _likeIcon = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LikeIcon)));
            }
        }

        public int PendingUploads
        {
            get { return _pendingUploads; }
            set
            {
                if (_pendingUploads == value)
                    return;

                _pendingUploads = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(PendingUploads)));
            }
        }

        public int PendingOperations
        {
            get { return _pendingOperations; }
            set
            {
                if (_pendingOperations == value)
                    return;

                _pendingOperations = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(PendingOperations)));
            }
        }
        public double UploadProgress
        {
            get { return _uploadProgress; }
            set
            {
                // Same plain double comparison as ArtifactsAndAchievementsHeightRequest, including
                // the NaN case.
                if (_uploadProgress == value)
                    return;

                _uploadProgress = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(UploadProgress)));
            }
        }

        public Avatar ProfileAvatar
        {
            get { return _profileAvatar; }
            set
            {
                if (Equals(_profileAvatar, value))
                    return;

                _profileAvatar = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ProfileAvatar)));
            }
        }

        public string Initials
        {
            get { return _initials; }
            set
            {
                if (string.Equals(_initials, value, StringComparison.Ordinal))
                    return;

                _initials = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Initials)));
            }
        }

        public bool DiagnosticSynced
        {
            get { return _diagnosticSynced; }
            set
            {
                if (_diagnosticSynced == value)
                    return;

                _diagnosticSynced = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DiagnosticSynced)));
            }
        }

        public string DiagnosticInfo
        {
            get { return _diagnosticInfo; }
            set
            {
                if (string.Equals(_diagnosticInfo, value, StringComparison.Ordinal))
                    return;

                _diagnosticInfo = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DiagnosticInfo)));
            }
        }

        /// <summary>
        /// Outside subscribers run after the constructor's own handler, because a multicast
        /// delegate invokes handlers in the order they were added.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // Copying the delegate to a local before the null check means a listener removed on
            // another thread between check and call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, eventArgs);
        }
    }
}
