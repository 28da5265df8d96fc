/*
 * Lets a user write or edit one post: a title, notes, next steps, a recorded date, media, tagged
 * members, curriculum targets and linked posts. The constructor builds four action buttons and
 * starts InitialiseModel, which sets up the avatar and the remaining commands. Init must run
 * before any command that dispatches, because it assigns _postsStore. It also either loads the
 * post or creates a draft, and it subscribes to store changes. Edits flow out as events dispatched
 * to the post store, and store changes flow back through UpdateView into Post and the button
 * labels.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using WELVOTO.Mobile.Core.Extensions;
using WELVOTO.Mobile.Core.Utils;
using Plugin.Connectivity;
using Plugin.DownloadManager;
using Plugin.DownloadManager.Abstractions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Capture.Mobile.Common;
using Capture.Mobile.Extensions;
using WELVOTO.Mobile.Core.DependencyServices;
using Capture.Mobile.Resx;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.Shared.Utils;
using Capture.Mobile.ViewModels;
using Capture.Mobile.ViewModels.Extensions;
using Capture.Mobile.Views.CreateObservationViews;
using Plugin.DeviceInfo;
using Xamarin.Forms;
using Plugin.DeviceInfo.Abstractions;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.State.Posts;
using Capture.Mobile.State.Posts.Events;
using WELVOTO.Mobile.Core.State;
using Plugin.Connectivity.Abstractions;
using ArtifactSummary = Capture.Mobile.Shared.ReadModels.ArtifactSummary;
using MemberSummary = Capture.Mobile.Shared.ReadModels.MemberSummary;
using ReducedImageSummary = Capture.Mobile.Shared.ReadModels.ReducedImageSummary;

namespace Capture.Mobile.Views
{
    /// <summary>
    /// ViewModel for <see cref="CreateObservation"/> page
    /// </summary>
    /// <seealso cref="CaptureBasePageModel" />
    public class CreateObservationPageModel : CaptureBasePageModel
    {
        #region Static text

        /// <summary>
        /// These labels are read once from the resources when the class is first used. UpdateView
        /// falls back to them whenever a count is zero, and otherwise appends the count to them.
        /// </summary>
        private static readonly string AddPhotoOrVideoText = AppResources.AddPhotoOrVideo;
        private static readonly string AddTargetText = AppResources.AddTargetText;
        private static readonly string TagStudentText = AppResources.TagStudentText;
        private static readonly string LinkPostText = AppResources.LinkPostText;

        /// <summary>
        /// These placeholders also act as sentinel values. The focus handlers compare field text
        /// against them to clear or restore the hint. SavePost treats the title placeholder as "no
        /// title", and IsValid compares the stored notes against the notes placeholder.
        /// </summary>
        public static readonly string PostTitlePlaceholder = AppResources.Title;
        public static readonly string NotesPlaceholder = AppResources.StartYourPost;
        public static readonly string NextStepsPlaceholder = AppResources.NextSteps;

        #endregion

        #region Properties

        /// <summary>
        /// The constructor may pass Guid.Empty here. Init then replaces it with a new Guid and
        /// treats the post as new. Lambdas that read PostId when they run see the replaced value.
        /// </summary>
        private Guid _postId;
        /// <summary>
        /// Gets the identifier of the post.
        /// </summary>
        /// <value>
        /// The identifier of the post.
        /// </value>
        public Guid PostId
        {
            get => _postId;
            private set
            {
                // Returning on an equal value avoids raising PropertyChanged when nothing changed.
                // Every property setter in this class follows the same pattern.
                if (_postId == value)
                    return;

                _postId = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Used to find the current user's employee record, as the avatar lookup key, and as the
        /// creator of a newly created post.
        /// </summary>
        private readonly Guid _userId;
        /// <summary>
        /// When set, Init tags this member on a newly created post. It has no effect when an
        /// existing post is opened.
        /// </summary>
        private readonly Guid? _memberId;

        /// <summary>
        /// Occurs when [model ready].
        /// </summary>
        public event EventHandler<bool> ModelReady;

        /// <summary>
        /// Set to true while picked or captured media is being saved and dispatched, and back to
        /// false afterwards or when an error is caught. Init also clears it once the post is ready.
        /// </summary>
        private bool _loading;
        /// <summary>
        /// Gets a value indicating whether this instance is loading.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is loading; otherwise, <c>false</c>.
        /// </value>
        public bool Loading
        {
            get => _loading;
            set
            {
                if (_loading == value)
                    return;

                _loading = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Resolved through DependencyService in the constructor. It copies picked files into the
        /// post's artifact paths and produces video thumbnails.
        /// </summary>
        private readonly IImageHelper _imageHelper;
        /// <summary>
        /// Assigned only in Init. Every Dispatch call in this class goes through it, so commands
        /// that change the post rely on Init having run first.
        /// </summary>
        private PostDetailStore _postsStore;
        /// <summary>
        /// Passed to the read-model conversion in UpdateView so employee details can be resolved
        /// for the displayed post.
        /// </summary>
        private State.Employees.EmployeeStore _employeeStore;
        /// <summary>
        /// Created in Init and disposed in OnNavigateAway. After disposal, store changes no longer
        /// reach UpdateView.
        /// </summary>
        private IDisposable _postSubscription;

        /// <summary>
        /// The display model bound by the page. UpdateView either replaces it wholesale or updates
        /// it in place from an event. The focus and date handlers compare the edited fields against
        /// it to decide whether to dispatch.
        /// </summary>
        private Post _post;
        /// <summary>
        /// Gets the post.
        /// </summary>
        /// <value>
        /// The post.
        /// </value>
        public Post Post
        {
            get => _post;
            private set
            {
                if (Equals(_post, value))
                    return;

                _post = value;
                OnPropertyChanged();
            }
        }

        // for payload
        private PostDetailWithUploadInfo _storedPost;

        /// <summary>
        /// Assigned in InitialiseModel, so it stays null until that method reaches its command
        /// setup.
        /// </summary>
        private ICommand _shareWithEmployeesCommand;
        /// <summary>
        /// Gets the share with employees command.
        /// </summary>
        /// <value>
        /// The share with employees command.
        /// </value>
        public ICommand ShareWithEmployeesCommand
        {
            get => _shareWithEmployeesCommand;
            private set
            {
                if (Equals(_shareWithEmployeesCommand, value))
                    return;

                _shareWithEmployeesCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Built by UpdateView from Post.GetShortSharedLabelText. AndKeyPeople is appended when any
        /// tagged member has at least one key person.
        /// </summary>
        private string _shareWithEmployeeLabel;
        /// <summary>
        /// Gets the share with employee label.
        /// </summary>
        /// <value>
        /// The share with employee label.
        /// </value>
        public string ShareWithEmployeeLabel
        {
            get => _shareWithEmployeeLabel;
            private set
            {
                if (string.Equals(_shareWithEmployeeLabel, value))
                    return;

                _shareWithEmployeeLabel = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// UpdateView sets this to true when the post's proxy options contain AllProxies.
        /// ShareWithParentsCommand dispatches the new value only when it differs from the post.
        /// </summary>
        private bool _shareWithParents;
        /// <summary>
        /// Gets a value indicating whether [share with parents].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [share with parents]; otherwise, <c>false</c>.
        /// </value>
        public bool ShareWithParents
        {
            get => _shareWithParents;
            set
            {
                if (_shareWithParents == value)
                    return;

                _shareWithParents = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True only when the post has one or more tagged members.
        /// </summary>
        private bool _shareWithParentsVisible;
        /// <summary>
        /// Gets a value indicating whether [share with parents visible].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [share with parents visible]; otherwise, <c>false</c>.
        /// </value>
        public bool ShareWithParentsVisible
        {
            get => _shareWithParentsVisible;
            private set
            {
                if (_shareWithParentsVisible == value)
                    return;

                _shareWithParentsVisible = value;
                OnPropertyChanged();
            }
        }

        private ICommand _shareWithParentsCommand;
        /// <summary>
        /// Gets the share with parents command.
        /// </summary>
        /// <value>
        /// The share with parents command.
        /// </value>
        public ICommand ShareWithParentsCommand
        {
            get => _shareWithParentsCommand;
            private set
            {
                if (Equals(_shareWithParentsCommand, value))
                    return;

                _shareWithParentsCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the share icon image source.
        /// </summary>
        /// <value>
        /// The share icon image source.
        /// </value>
        public ImageSource ShareIcon { get; } = ResourceImage.ShareIconSvg;

        /// <summary>
        /// Gets the down icon image source.
        /// </summary>
        /// <value>
        /// The down icon image source.
        /// </value>
        public ImageSource DownIcon { get; } = ResourceImage.DownIconSvg;

        /// <summary>
        /// Holds the four buttons built in the constructor. UpdateView finds each one by its
        /// TargetType, so each TargetType must stay unique within this collection.
        /// </summary>
        private ObservableCollection<ActionItem> _actionItems;
        /// <summary>
        /// Gets the action items.
        /// </summary>
        /// <value>
        /// The action items.
        /// </value>
        public ObservableCollection<ActionItem> ActionItems
        {
            get => _actionItems;
            private set
            {
                if (Equals(_actionItems, value))
                    return;

                _actionItems = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Caches group summaries for the tag-member button. Init fills it from App.State, and the
        /// button refreshes organisation data when the cache is empty.
        /// </summary>
        private List<GroupSummary> _groups;
        /// <summary>
        /// Set to false while the title, notes or next-steps field has focus, and back to true when
        /// focus leaves it.
        /// </summary>
        private bool _actionItemsVisible;
        
        /// <summary>
        /// Gets a value indicating whether this action items visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if action items visible; otherwise, <c>false</c>.
        /// </value>
        public bool ActionItemsVisible
        {
            get => _actionItemsVisible;
            set
            {
                if (_actionItemsVisible == value)
                    return;

                _actionItemsVisible = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Starts as the placeholder so the field shows hint text until it gains focus. The same
        /// holds for Notes and NextSteps below.
        /// </summary>
        private string _postTitle = PostTitlePlaceholder;
        /// <summary>
        /// Gets or sets the post title.
        /// </summary>
        /// <value>
        /// The post title.
        /// </value>
        public string PostTitle
        {
            get => _postTitle;
            set
            {
                if (string.Equals(_postTitle, value))
                    return;

                _postTitle = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Replaced by the stored notes in Init when the stored value is non-empty.
        /// </summary>
        private string _notes = NotesPlaceholder;
        /// <summary>
        /// Gets or sets the notes.
        /// </summary>
        /// <value>
        /// The notes.
        /// </value>
        public string Notes
        {
            get => _notes;
            set
            {
                if (string.Equals(_notes, value))
                    return;

                _notes = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Replaced by the stored next steps in Init when the stored value is non-empty.
        /// </summary>
        private string _nextSteps = NextStepsPlaceholder;
        /// <summary>
        /// Gets or sets the next steps.
        /// </summary>
        /// <value>
        /// The next steps.
        /// </value>
        public string NextSteps
        {
            get => _nextSteps;
            set
            {
                if (string.Equals(_nextSteps, value))
                   return;

                _nextSteps = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Hex colours for the action buttons. The grey one marks the link button as unavailable
        /// whenever the post does not have exactly one tagged member.
        /// </summary>
        private const string _defaultActionBackgroundColor = "#0197ff";
        private const string _disabledActionBackgroundColor = "#a0a0a0";

        /// <summary>
        /// Taken from the employee record in InitialiseModel, or from UserAvatarInitial when both
        /// this and ProfileAvatar are still null.
        /// </summary>
        private string _initials;

        /// <summary>
        /// Gets the Initials.
        /// </summary>
        /// <value>
        /// The Initials.
        /// </value>
        public string Initials
        {
            get => _initials;
            private set
            {
                if (string.Equals(_initials, value))
                    return;

                _initials = value;
                OnPropertyChanged();
            }
        }

        private Avatar _profileAvatar;

        /// <summary>
        /// Gets the profile avatar.
        /// </summary>
        /// <value>
        /// The profile avatar.
        /// </value>
        public Avatar ProfileAvatar
        {
            get => _profileAvatar;
            private set
            {
                if (Equals(_profileAvatar, value))
                    return;

                _profileAvatar = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The employee's avatar colour, or the Primary colour from the shared styles as a hex
        /// string when no employee record is found.
        /// </summary>
        private string _avatarBackground;

        /// <summary>
        /// Gets the avatar background.
        /// </summary>
        /// <value>
        /// The avatar background.
        /// </value>
        public string AvatarBackground
        {
            get => _avatarBackground;
            private set
            {
                if (string.Equals(_avatarBackground, value))
                    return;

                _avatarBackground = value;
                OnPropertyChanged();
            }
        }

        private bool _isLoadingCurricula;

        /// <summary>
        /// Gets a value indicating whether this instance is loading curricula.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is loading curricula; otherwise, <c>false</c>.
        /// </value>
        public bool IsLoadingCurricula
        {
            get => _isLoadingCurricula;
            private set
            {
                if (_isLoadingCurricula == value)
                    return;

                _isLoadingCurricula = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Holds target id and name pairs copied from App.State.AllTargetNames in Init.
        /// OpenCurriculumPicker checks whether this is empty to decide between showing an alert and
        /// raising RequestCurriculumPicker.
        /// </summary>
        private ObservableCollection<KeyValuePair<Guid, string>> _curricula;
        /// <summary>
        /// Gets the curricula.
        /// </summary>
        /// <value>
        /// The curricula.
        /// </value>
        public ObservableCollection<KeyValuePair<Guid, string>> Curricula
        {
            get => _curricula;
            private set
            {
                if (Equals(_curricula, value))
                    return;
                
                _curricula = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Occurs when [request curriculum picker].
        /// </summary>
        public event EventHandler RequestCurriculumPicker;

        /// <summary>
        /// Expects a Guid parameter. Any other parameter type is ignored by
        /// OnAddCurriculumSelected.
        /// </summary>
        private ICommand _selectCurriculumCommand;
        /// <summary>
        /// Gets the select curriculum command.
        /// </summary>
        /// <value>
        /// The select curriculum command.
        /// </value>
        public ICommand SelectCurriculumCommand
        {
            get => _selectCurriculumCommand;
            private set
            {
                if (Equals(_selectCurriculumCommand, value))
                    return;

                _selectCurriculumCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The three focus commands expect FocusEventArgs and ignore any other parameter.
        /// </summary>
        private ICommand _postTitleFocusChangeCommand;
        /// <summary>
        /// Gets the post title focus change command.
        /// </summary>
        /// <value>
        /// The post title focus change command.
        /// </value>
        public ICommand PostTitleFocusChangeCommand
        {
            get => _postTitleFocusChangeCommand;
            private set
            {
                if (Equals(_postTitleFocusChangeCommand, value))
                    return;

                _postTitleFocusChangeCommand = value;
                OnPropertyChanged();
            }
        }

        private ICommand _notesFocusChangeCommand;
        /// <summary>
        /// Gets the notes focus change command.
        /// </summary>
        /// <value>
        /// The notes focus change command.
        /// </value>
        public ICommand NotesFocusChangeCommand
        {
            get => _notesFocusChangeCommand;
            private set
            {
                if (Equals(_notesFocusChangeCommand, value))
                    return;

                _notesFocusChangeCommand = value;
                OnPropertyChanged();
            }
        }

        private ICommand _nextStepsFocusChangeCommand;
        /// <summary>
        /// Gets the next steps focus change command.
        /// </summary>
        /// <value>
        /// The next steps focus change command.
        /// </value>
        public ICommand NextStepsFocusChangeCommand
        {
            get => _nextStepsFocusChangeCommand;
            private set
            {
                if (Equals(_nextStepsFocusChangeCommand, value))
                    return;

                _nextStepsFocusChangeCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Bound to the date picker. UpdateView copies it from Post, and UpdateDateRecordedCommand
        /// dispatches it when it differs from Post.DateRecorded.
        /// </summary>
        private DateTime _dateRecorded;
        /// <summary>
        /// Gets or sets the date recorded.
        /// </summary>
        /// <value>
        /// The date recorded.
        /// </value>
        public DateTime DateRecorded
        {
            get => _dateRecorded;
            set
            {
                if (Equals(_dateRecorded, value))
                    return;

                _dateRecorded = value;
                OnPropertyChanged();
            }
        }

        private ICommand _updateDateRecordedCommand;
        /// <summary>
        /// Gets the update date recorded command.
        /// </summary>
        /// <value>
        /// The update date recorded command.
        /// </value>
        public ICommand UpdateDateRecordedCommand
        {
            get => _updateDateRecordedCommand;
            private set
            {
                if (Equals(_updateDateRecordedCommand, value))
                    return;

                _updateDateRecordedCommand = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateObservationPageModel"/> class.
        /// </summary>
        /// <param name="postId">The post identifier.</param>
        /// <param name="userId">The user identifier.</param>
        /// <param name="memberId">The member identifier.</param>
        public CreateObservationPageModel(Guid postId, Guid userId, Guid? memberId = null)
        {
            // Set through the property so a PropertyChanged notification is raised.
            PostId = postId;
            _userId = userId;
            _memberId = memberId;
            // Resolves the platform-specific implementation registered with Xamarin.Forms.
            _imageHelper = DependencyService.Get<IImageHelper>();

            // TargetType tags each button so UpdateView can find it later. AddCurriculum, for
            // example, only identifies the curriculum button; its command opens the picker instead
            // of navigating.
            ActionItems = new ObservableCollection<ActionItem>(new[]
                {
                    new ActionItem
                    {
                        // The button's own command navigates to the artifact upload page. The four
                        // child items call the capture and pick methods below directly, and those
                        // methods show their own alerts on failure.
                        Image = ResourceImage.ObservationAddMedia,
                        Label = AddPhotoOrVideoText,
                        Command = GetNavigationCommand<ArtifactUploadPageModel>(param => new ArtifactUploadPageModel(PostId)),
                        TargetType = typeof(ArtifactUpload),
                        BackgroundColor = _defaultActionBackgroundColor,
                        ChildItems = new List<ActionChildItem>(new []
                        {
                            new ActionChildItem
                            {
                                Image = ResourceImage.Camera,
                                Command = new Command(async param => await TakePhoto())
                            },
                            new ActionChildItem
                            {
                                Image = ResourceImage.CameraGallery,
                                Command = new Command(async param => await PickPhoto())
                            },
                            new ActionChildItem
                            {
                                Image = ResourceImage.VideoCamera,
                                Command = new Command(async param => await TakeVideo())
                            },
                            new ActionChildItem
                            {
                                Image = ResourceImage.VideoGallery,
                                Command = new Command(async param => await PickVideo())
                            }
                        })
                    },
                    new ActionItem
                    {
                        Image = ResourceImage.ObservationAddMember,
                        Label = TagStudentText,
                        Command = new Command(async param =>
                        {
                            // With no cached groups, the command forces a refresh of members and
                            // groups, then reads the list again from App.State before deciding
                            // whether it can navigate.
                            if (_groups == null || _groups.Count == 0)
                            {
                                await DataUtils.ForceOrgDataRefresh(membersAndGroups: true);
                                _groups = App.State.GroupSummaries.ToList();

                                if (_groups == null || _groups.Count == 0)
                                {
                                    // The classes prompt appears only for a connected user whose
                                    // roles include Teacher. Anyone else simply gets no
                                    // navigation.
                                    if (CrossConnectivity.Current.IsConnected && CaptureSettings.Instance.Roles != null &&
                                        CaptureSettings.Instance.Roles.Contains(OrganisationRole.Teacher))
                                    {
                                        var ok = await DisplayAlert(AppResources.NoGroups,
                                            AppResources.NoClassesForOrganization, AppResources.YesButton,
                                            AppResources.NoButton);
                                        if (ok)
                                        {
                                            await this.Navigate(
                                                new ReportsPageModel("#classes", false),
                                                false);
                                        }
                                    }

                                    // Stops here when groups are still empty, whether or not the
                                    // prompt was shown or accepted.
                                    return;
                                }
                            }

                            // The tag page receives the cached groups and this post's id.
                            await SafeNavigate(
                                new TagMemberPageModel(_groups, PostId));
                        }),
                        TargetType = typeof(TagMember),
                        BackgroundColor = _defaultActionBackgroundColor
                    },
                    new ActionItem
                    {
                        Image = ResourceImage.ObservationAddAchievement,
                        Label = AddTargetText,
                        Command = new Command(OpenCurriculumPicker),
                        // To identify this nav target
                        TargetType = typeof(AddCurriculum),
                        BackgroundColor = _defaultActionBackgroundColor
                    }, 
                    new ActionItem
                    {
                        Image = ResourceImage.ObservationLinkObservation,
                        Label = LinkPostText,
                        Command = GetNavigationCommand<LinkObservationPageModel>(param => new LinkObservationPageModel(PostId)),
                        TargetType = typeof(LinkObservation),
                        BackgroundColor = _defaultActionBackgroundColor
                    }
                }
            );
            // Buttons start visible. The focus handlers hide them while a text field is being
            // edited.
            ActionItemsVisible = true;

            // The returned task is not awaited. Commands assigned at the end of InitialiseModel
            // are set only after any avatar lookup it awaits has finished, and their setters raise
            // PropertyChanged so bindings pick them up then.
            InitialiseModel();
        }

        /// <summary>
        /// Sets up the avatar, initials and background colour, then creates the remaining commands.
        /// When the current application is not App, or no employee store exists, only the commands
        /// are created.
        /// </summary>
        private async Task InitialiseModel()
        {
            IsLoadingCurricula = false;

            if (Application.Current is App)
            {
                var employeesStore = App.State?.Employees;
                if (employeesStore != null)
                {
                    // GetItem uses IsUserRecord to pick the employee whose UserId equals the user
                    // passed to the constructor.
                    EmployeeSummary employee = employeesStore.GetItem(IsUserRecord);

                    AvatarBackground = employee?.AvatarBackgroundColor ??
                                       ((Color)new Capture.Common.Styles()["Primary"]).GetHexString();
                    if (employee != null)
                    {
                        // Derives a profile avatar and initials from the employee's avatar and
                        // display name through the two out parameters.
                        Capture.Common.Common.Utils.GetInitialsAvatarDisplayNameToProfile(employee.Avatar,
                        employee.DisplayName, out Avatar profileAvatar, out string profileInitials);

                        ProfileAvatar = profileAvatar;
                        Initials = profileInitials;
                    }

                    // Runs when no employee was found, or when the derived values are both null.
                    // In that case the avatar and initials are fetched by user id instead.
                    if (ProfileAvatar == null && Initials == null)
                    {
                        var avatarInitialService = new UserAvatarInitial();
                        var avatarInitials = await avatarInitialService.GetUserAvatarInitialsFromUserId(_userId);

                        ProfileAvatar = avatarInitials.Avatar;
                        Initials = avatarInitials.Initials;
                    }
                }
            }

            // The factory lambda reads PostId when it is invoked, so a new post uses the id that
            // Init assigned.
            ShareWithEmployeesCommand = GetNavigationCommandWithNewInstance<ShareWithEmployeesPageModel>(
                param => new ShareWithEmployeesPageModel(PostId));

            ShareWithParentsCommand = new Command(OnShareWithParentsToggle);
            PostTitleFocusChangeCommand = new Command(OnPostTitleFocusChange);
            NotesFocusChangeCommand = new Command(OnNotesFocusChange);
            NextStepsFocusChangeCommand = new Command(OnNextStepsFocusChange);
            UpdateDateRecordedCommand = new Command(OnUpdateDateRecorded);
            SelectCurriculumCommand = new Command(OnAddCurriculumSelected);
        }

        /// <summary>
        /// The predicate used to match the signed-in user's employee record by user id.
        /// </summary>
        private bool IsUserRecord(EmployeeSummary x)
        {
            return x.UserId == _userId;
        }

        #endregion

        #region Observation Actions

        /// <summary>
        /// Lets the user pick several photos at medium size. Each photo is copied to a new artifact
        /// path under this post, named by a fresh Guid and keeping the original extension. The copy
        /// is then dispatched as both the file and its thumbnail.
        /// </summary>
        private async Task PickPhoto()
        {
            try
            {
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await DisplayErrorAlert(AppResources.PhotoPermissionMsg);
                    return;
                }

                // Both the picker and the work after it run inside a main-thread callback that is
                // not awaited, so the surrounding try/catch only covers the support check, and
                // the callback catches its own failures.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                    List<MediaFile> response = await CrossMedia.Current.PickPhotosAsync(
                        new PickMediaOptions
                        {
                            PhotoSize = PhotoSize.Medium,
                        });

                    // A null result means nothing was picked, so the method returns before Loading
                    // is set.
                    if (response == null) return;

                    Loading = true;

                    // Files are processed one after another. An exception on one file skips the
                    // rest and goes to the inner catch, which clears Loading and shows the
                    // message.
                    foreach (MediaFile mFile in response)
                    {
                        var brtFileUid = Guid.NewGuid();
                        var imageExtension = Path.GetExtension(mFile.Path);
                        var filePathToSave = Utils.GetArtifactFilePath(brtFileUid, PostId, imageExtension);

                        // Copies the picked file to the artifact path, so the artifact no longer
                        // depends on the picker's own path.
                        await _imageHelper.SaveImage(mFile.Path, filePathToSave);

                        // Skip the thumbnail and use the full image to create a new thumbnail when uploading and store locally
                        await AddArtifact(brtFileUid, FileType.Image, filePathToSave, filePathToSave);
                    }

                    Loading = false;
                    }
                    catch (Exception ex)
                    {
                        Loading = false;
                        await DisplayExceptionAlert(ex);
                    }
                });
            }
            catch (Exception e)
            {
                await DisplayExceptionAlert(e);
            }
        }

        /// <summary>
        /// The id is created before the camera opens so the file name "&lt;id&gt;.jpg", saved in a
        /// directory named after the post, matches the artifact id. The captured path is then used
        /// as it is, with no copy.
        /// </summary>
        private async Task TakePhoto()
        {
            Guid artifactId = Guid.NewGuid();

            try
            {
                // Both camera presence and photo capture support are required. If either is
                // missing, an alert is shown and no callback is queued.
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await DisplayErrorAlert(AppResources.NoCameraAvailable);
                    return;
                }

                // Follows the same main-thread callback arrangement as PickPhoto, including its
                // own try/catch.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                    MediaFile mFile = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                    {
                        PhotoSize = PhotoSize.Medium,
                        Directory = PostId.ToString(),
                        Name = $"{artifactId}.jpg"
                    });

                    // A null result means the capture was cancelled.
                    if (mFile == null) return;

                    Loading = true;

                    // Skip the thumbnail and use the full image to create a new thumbnail when uploading and store locally
                    await AddArtifact(artifactId, FileType.Image, mFile.Path, mFile.Path);

                    Loading = false;
                    }
                    catch (Exception ex)
                    {
                        Loading = false;
                        await DisplayExceptionAlert(ex);
                    }
                });
            }
            catch (Exception e)
            {
                await DisplayExceptionAlert(e);
            }
        }

        /// <summary>
        /// Picks one video and copies it into the post's artifact path through the image helper. It
        /// then builds a thumbnail from the copy and dispatches both.
        /// </summary>
        private async Task PickVideo()
        {
            var artifactId = Guid.NewGuid();

            try
            {
                if (!CrossMedia.Current.IsPickVideoSupported)
                {
                    await DisplayErrorAlert(AppResources.VideoPermissionMsg);
                    return;
                }

                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                    MediaFile mFile = await CrossMedia.Current.PickVideoAsync();

                    if (mFile == null) return;

                    Loading = true;
                    var videoExtension = Path.GetExtension(mFile.Path);
                    string filePathToSave = Utils.GetArtifactFilePath(artifactId, PostId, videoExtension);

                    await _imageHelper.SaveImage(mFile.Path, filePathToSave);

                    // The thumbnail is built from the saved copy rather than from the picker's
                    // path.
                    string thumbnailImage = await GetVideoThumbnailImage(filePathToSave);

                    await AddArtifact(artifactId, FileType.Video, filePathToSave, thumbnailImage);

                    Loading = false;
                    }
                    catch (Exception ex)
                    {
                        Loading = false;
                        await DisplayExceptionAlert(ex);
                    }
                });
            }
            catch (Exception e)
            {
                await DisplayExceptionAlert(e);
            }
        }

        /// <summary>
        /// Records a video named "&lt;id&gt;.mp4" in a directory named after the post. The
        /// thumbnail is built from the recorded file's own path, and that same path is stored as
        /// the artifact.
        /// </summary>
        private async Task TakeVideo()
        {
            var artifactId = Guid.NewGuid();

            // This check runs before the try block and uses the single-message DisplayAlert
            // overload.
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakeVideoSupported)
            {
                await DisplayAlert(AppResources.NoCameraAvailable);
                return;
            }

            try
            {
                StoreVideoOptions mediaOptions = new StoreVideoOptions
                {
                    Directory = PostId.ToString(),
                    Name = $"{artifactId}.mp4"
                };

                Device.BeginInvokeOnMainThread(async () =>
                {
                    MediaFile file = await CrossMedia.Current.TakeVideoAsync(mediaOptions);

                    if (file == null) return;

                    Loading = true;

                    string thumbnailImage = await GetVideoThumbnailImage(file.Path);

                    await AddArtifact(artifactId, FileType.Video, file.Path, thumbnailImage);

                    Loading = false;
                });
            }
            catch (Exception e)
            {
                await DisplayExceptionAlert(e);
            }
        }

        /// <summary>
        /// Returns an empty string for a null or empty path. On iOS the thumbnail comes from the
        /// synchronous helper, and on other platforms from the async one. Callers store the result
        /// as the thumbnail's local path.
        /// </summary>
        private async Task<string> GetVideoThumbnailImage(string videoFilePath)
        {
            var thumbnailImage = string.Empty;

            if (!string.IsNullOrEmpty(videoFilePath))
            {
                if (CrossDeviceInfo.Current.Platform == Platform.iOS)
                {
                    thumbnailImage = _imageHelper.GetVideoThumbnail(videoFilePath);
                }
                else
                {
                    thumbnailImage = await _imageHelper.GetVideoThumbnailAsync(videoFilePath);
                }
            }

            return thumbnailImage;
        }

        /// <summary>
        /// Wraps a local file as an ArtifactSummary with exactly one Small reduced image pointing
        /// at the thumbnail path. It does not touch Post; the change reaches the view through the
        /// store subscription made in Init.
        /// </summary>
        private async Task AddArtifact(Guid artifactId, FileType fileType, string localPath, string thumbnailLocalPath)
        {
            var artifact = new ArtifactSummary
            {
                Id = artifactId,
                FileType = fileType,
                Url = localPath,
                ReducedImages = new List<ReducedImageSummary>
                {
                    new ReducedImageSummary
                    {
                        Url = thumbnailLocalPath,
                        ImageType = ReducedImageType.Small
                    }
                }
            };

            // Task.Run moves the dispatch off the calling thread, which is the main thread for all
            // the media callbacks.
            await System.Threading.Tasks.Task.Run(() => _postsStore.Dispatch(new ArtifactAdded(PostId, artifact)));
        }

        #endregion

        #region Curriculum

        /// <summary>
        /// Shows an alert when there are no curricula, which includes the case where Init never
        /// filled them. Otherwise it raises RequestCurriculumPicker with null arguments. The chosen
        /// target comes back through SelectCurriculumCommand as a Guid.
        /// </summary>
        private void OpenCurriculumPicker()
        {
            if (Curricula == null || Curricula.Count == 0)
            {
                // The alert is queued on the main thread, and the method returns without waiting
                // for it.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert(AppResources.SelectCurricula, AppResources.AddCurriculumMsg, AppResources.OkButton);
                });
            }
            else
            {
                RequestCurriculumPicker?.Invoke(this, null);
            }
        }

        #endregion

        #region Initialise/Setup

        /// <summary>
        /// Called when [navigate away].
        /// </summary>
        internal override void OnNavigateAway()
        {
            // The null-conditional handles the case where Init never created a subscription.
            // Disposing it means later store changes no longer call UpdateView.
            _postSubscription?.Dispose();

            base.OnNavigateAway();
        }

        /// <summary>
        /// Initialises this instance.
        /// </summary>
        /// <returns></returns>
        internal override async Task Init()
        {
            // A Guid.Empty PostId means a new post. A new id is generated here, before the
            // subscription filter and the draft record use it.
            bool newPost = false;
            if (PostId == Guid.Empty)
            {
                PostId = Guid.NewGuid();
                newPost = true;
            }

            // When the application or its state is not the expected type, loading and creating are
            // skipped entirely. Groups and curricula below are still read from App.State.
            if (Application.Current is App &&
                App.State is ApplicationState appState)
            {
                _postsStore = appState.Posts;
                _employeeStore = appState.Employees;

                // Receives the matching post together with the event that changed it. Each
                // non-null post replaces _storedPost and is passed to UpdateView with its event,
                // so Post can be updated in place rather than rebuilt.
                _postSubscription = _postsStore
                    .ObserveWhereWithEvents(x => x.Id == PostId)
                    .Subscribe(async postTuple =>
                    {
                        if (postTuple != null)
                        {
                            PostDetailWithUploadInfo post = postTuple.Item1;
                            Event @event = postTuple.Item2;

                            if (post != null)
                            {
                                _storedPost = post;
                                await UpdateView(post, @event);
                            }
                        }
                    });

                // For an existing post, the record is read once from the store and rendered
                // without an event, which replaces Post. Only non-empty text fields overwrite the
                // placeholders.
                if (!newPost)
                {
                    // Attempt to get the post details
                    _storedPost = _postsStore.GetItem(PostId);

                    if (_storedPost != null)
                    {
                        await UpdateView(_storedPost);

                        if (!string.IsNullOrEmpty(_storedPost.Title))
                            PostTitle = _storedPost.Title;

                        if (!string.IsNullOrEmpty(_storedPost.Notes))
                            Notes = _storedPost.Notes;

                        if (!string.IsNullOrEmpty(_storedPost.NextSteps))
                            NextSteps = _storedPost.NextSteps;

                        // ModelReady is raised with true only after the view has been filled, and
                        // only on this path and the new-post path.
                        Loading = false;
                        ModelReady?.Invoke(this, true);
                    }
                    else
                    {
                        // No posts found, goto timeline
                        await DisplayErrorAlert(AppResources.PostNotFound);
                        // Neither Loading nor ModelReady is touched on this path; the page
                        // navigates back to the timeline.
                        await SafeNavigate<TimelineViewModel>();
                    }
                }
                else
                {
                    // Create a new Post record
                    DateTime dateCreated = DateTime.UtcNow;
                    // The signed-in user supplies the display name for both the stored record and
                    // the display model.
                    var user = CaptureSettings.Instance.LoggedInUser;

                    // The draft starts with DateCreated and DateRecorded set to the same UTC
                    // instant, shared with all employees, and with an empty member map.
                    _storedPost = new PostDetailWithUploadInfo
                    {
                        Id = PostId,
                        DateCreated = dateCreated,
                        DateRecorded = dateCreated,
                        CreatedByUserId = _userId,
                        CreatedByUserDisplayName = user.DisplayName,
                        WorkflowStatus = PostWorkflowStatus.Draft,
                        EmployeePublishOption = EmployeePublishOption.AllEmployees,
                        Members = new Dictionary<Guid, string>()
                    };

                    // save the state
                    await System.Threading.Tasks.Task.Run(() => _postsStore.Dispatch(new PostAdded(_storedPost, true)));

                    // convert the store record into a post for display
                    Post = new Post
                    {
                        Id = PostId,
                        DateCreated = dateCreated,
                        DateRecorded = dateCreated,
                        CreatedByUserId = _userId,// Missing createdby user object at time of creation
                        CreatedByUserDisplayName = user.DisplayName,
                        SelectedEmployeePublishOption = EmployeePublishOption.AllEmployees,
                        WorkflowStatus = PostWorkflowStatus.Draft,
                        Members = new List<MemberSummary>(),
                        Artifacts = new ObservableCollection<Artifact>(),
                        Achievements = new List<Achievement>()
                    };

                    // Only a new post opened with a member id gets that member tagged.
                    if (_memberId.HasValue)
                    {
                        // If no member summary matches the id, nothing is tagged and no message is
                        // shown.
                        var member = App.State.MemberSummaries.FirstOrDefault(x => x.Id == _memberId.Value);
                        if (member != null)
                        {
                            // Needs to be synchronous to render the member image prior to saving the post
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                // The member is added to the local list and dispatched from the
                                // queued main-thread action, without Task.Run.
                                if (Post.Members == null)
                                    Post.Members = new List<MemberSummary>();

                                Post.Members.Add(member);
                                _postsStore.Dispatch(new MemberAdded(PostId, member));
                            });
                        }
                    }

                    // Raised right away, so the queued member tagging may still be pending when
                    // ModelReady fires.
                    Loading = false;
                    ModelReady?.Invoke(this, true);
                }
            }
            
            // Runs for both new and existing posts, filling the group cache used by the tag-member
            // button.
            _groups = App.State.GroupSummaries.ToList();
            // When AllTargetNames is null, Curricula keeps its current value, which is null on
            // first load.
            if (App.State.AllTargetNames != null)
            {
                Curricula = new ObservableCollection<KeyValuePair<Guid, string>>(App.State.AllTargetNames);
                // An empty list triggers a refresh of targets, members and groups only for a
                // connected user whose roles include SchoolUser, and the list is then read again.
                if ((Curricula == null || Curricula.Count == 0) &&
                    CrossConnectivity.Current.IsConnected &&
                    CaptureSettings.Instance.Roles != null &&
                    CaptureSettings.Instance.Roles.Contains(OrganisationRole.SchoolUser))
                {
                    await DataUtils.ForceOrgDataRefresh(targets: true, membersAndGroups: true);
                    Curricula = new ObservableCollection<KeyValuePair<Guid, string>>(App.State.AllTargetNames);
                    
                    // If the list is still empty after the refresh, the current page asks whether
                    // to select curricula. A yes navigates to the curricula selection page.
                    if (Curricula == null || Curricula.Count == 0)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            var ok = await ((CreateObservation)Xamvvm.PageModelExtensions.GetCurrentPage(this)).DisplayAlert(AppResources.SelectCurricula, AppResources.NoCurriculaAddedMsg, AppResources.YesButton, AppResources.NoButton);
                            if (ok)
                            {
                                await this.Navigate(new SelectCurriculaModel(), false);
                            }
                        });
                    }
                }
            } 
            
            // The base initialisation runs last, after the post, groups and curricula are in
            // place.
            await base.Init();
        }

        /// <summary>
        /// Converts the store record into a Post using the employee store, then refreshes the
        /// sharing fields, the date and the button labels from it.
        /// </summary>
        private async Task UpdateView(PostDetailWithUploadInfo post, Event @event = null)
        {
            // Any exception from the conversion or the updates below is caught and discarded, so a
            // failed update leaves the earlier values in place.
            try
            {
                var postViewModel = await post.PostDetailReadModelToPostViewModel(_employeeStore);

                // In-place updating happens only when an event is present and a Post already
                // exists. Init's first load passes no event and so always replaces Post.
                if (@event != null && Post != null)
                {
                    Post.UpdateItem(postViewModel, @event);
                }
                else
                {
                    Post = postViewModel;
                }

                if (Post == null)
                    return;

                //Need to ignore the linked posts
                Post.FormattedSummaryText = Utils.GetFormattedPostSummaryText(Post.Members, post.CreatedByUserDisplayName, post.EmployeePublishOption, post.WorkflowStatus);

                ShareWithEmployeeLabel = Post.GetShortSharedLabelText();
                if (Post.Members != null)
                {
                    var membersList = Post.Members.ToList();
                    // Null members are skipped. A single member with one or more key people is
                    // enough to extend the label.
                    if (membersList.Any(m => m?.KeyPeopleIds != null && m.KeyPeopleIds.Count > 0))
                    {
                        ShareWithEmployeeLabel = ShareWithEmployeeLabel + " " + AppResources.AndKeyPeople;
                    }
                }

                // The parents toggle is offered only once there is at least one tagged member.
                ShareWithParentsVisible = Post.Members != null && Post.Members.Count > 0;
                ShareWithParents = Post.ProxyPublishOptions != null &&
                                   Post.ProxyPublishOptions.Contains(ProxyPublishOption.AllProxies);

                DateRecorded = Post.DateRecorded;

                // Each label shows its count in parentheses when the count is above zero. For
                // example, three artifacts give "<AddPhotoOrVideoText> (3)", and the label goes
                // back to the bare text at zero.
                if (ActionItems != null)
                {
                    var addMediaButton
                        = ActionItems.FirstOrDefault(x => x.TargetType == typeof(ArtifactUpload));
                    if (Post.Artifacts != null && Post.Artifacts.Count > 0)
                    {
                        addMediaButton.Label = $"{AddPhotoOrVideoText} ({Post.Artifacts.Count})";
                    }
                    else
                    {
                        addMediaButton.Label = AddPhotoOrVideoText;
                    }

                    var addCurriculumButton
                        = ActionItems.FirstOrDefault(x => x.TargetType == typeof(AddCurriculum));
                    if (Post.Achievements != null && Post.Achievements.Count > 0)
                    {
                        addCurriculumButton.Label = $"{AddTargetText} ({Post.Achievements.Count})";
                    }
                    else
                    {
                        addCurriculumButton.Label = AddTargetText;
                    }
                    
                    var tagMemberButton
                        = ActionItems.FirstOrDefault(x => x.TargetType == typeof(TagMember));
                    if (Post.Members != null && Post.Members.Count > 0)
                    {
                        tagMemberButton.Label = $"{TagStudentText} ({Post.Members.Count})";
                    }
                    else
                    {
                        tagMemberButton.Label = TagStudentText;
                    }

                    var linkObservationButton
                        = ActionItems.FirstOrDefault(x => x.TargetType == typeof(LinkObservation));
                    // The link button is null-checked here, and its label keeps a trailing space
                    // after the count.
                    if (linkObservationButton != null)
                    {
                        if (Post.LinkedPostGuids != null && Post.LinkedPostGuids.Count > 0)
                        {
                            linkObservationButton.Label = $"{LinkPostText} ({Post.LinkedPostGuids.Count}) ";
                        }
                        else
                        {
                            linkObservationButton.Label = LinkPostText;
                        }

                        // Linked observations can only be made to posts with a single member on the journal
                        if (Post.Members != null && Post.Members.Count == 1)
                        {
                            // The command is rebuilt on every update. With exactly one member the
                            // button navigates in the default colour; with zero or two members,
                            // for example, it gets a no-op command and the grey colour.
                            linkObservationButton.Command = GetNavigationCommand<LinkObservationPageModel>(
                                param => new LinkObservationPageModel(PostId));
                            linkObservationButton.BackgroundColor = _defaultActionBackgroundColor;
                        }
                        else
                        {
                            linkObservationButton.Command = new Command(param => { /* Do nothing */});
                            linkObservationButton.BackgroundColor = _disabledActionBackgroundColor;
                        }
                    }
                }
            }
            catch (AggregateException) { }
            catch (Exception) { }
        }

        /// <summary>
        /// Saves the post.
        /// </summary>
        public void SavePost(bool? publish = null)
        {
            // Publishing is dispatched without being awaited, so the title handling below does not
            // wait for it.
            if (publish != null && publish.Value)
            {
                System.Threading.Tasks.Task.Run(() => _postsStore.Dispatch(new WorkflowStatusUpdated(PostId, PostWorkflowStatus.Published)));
            }

            // An empty title, or one still equal to the placeholder, is replaced by a generated
            // title that is set on Post and then dispatched.
            if (string.IsNullOrEmpty(Post.Title) || Post.Title == PostTitlePlaceholder)
            {
                var date = DateTime.Now;
                var suffix = DateUtils.ToDateDaySuffix(date);
                // Uses local time: the weekday name and day number, the suffix string from
                // DateUtils, then the month name and the four-digit year.
                var fmtDate = $"{date:dddd d}{suffix} {date:MMMM yyyy}";

                if (Post.Members != null && Post.Members.Any())
                {
                    // Members' full names are joined with ", " and the date is added after " - ".
                    // Members A and B, for example, give "A, B - " followed by the formatted date.
                    Post.Title = string.Join(", ", Post.Members.Select(m => m.FullName));
                    Post.Title += $" - {fmtDate}";
                }
                else
                {
                    Post.Title = fmtDate;
                }

                // The title dispatch is started without being awaited.
                System.Threading.Tasks.Task.Run(() => _postsStore.Dispatch(new TitleUpdated(PostId, Post.Title)));
            }
        }

        /// <summary>
        /// Deletes the post.
        /// </summary>
        public async Task DeletePost()
        {
            // Removal is awaited before navigating, so the post has been dispatched as removed by
            // the time the timeline opens.
            await System.Threading.Tasks.Task.Run(() => _postsStore.Dispatch(new PostRemoved(PostId)));
            await SafeNavigate<TimelineViewModel>();
        }

        /// <summary>
        /// Determines whether the post is valid
        /// </summary>
        /// <returns></returns>
        public bool IsValid()
        {
            // True when there is no stored record, or when the stored notes differ from the notes
            // placeholder. Stored notes of null also count as valid.
            return _storedPost == null || _storedPost.Notes != NotesPlaceholder;
        }

        /// <summary>
        /// Gets the workflow status.
        /// </summary>
        /// <returns></returns>
        public PostWorkflowStatus GetWorkflowStatus()
        {
            // Falls back to Draft when no record has been loaded or created.
            return this._storedPost?.WorkflowStatus ?? PostWorkflowStatus.Draft;
        }

        /// <summary>
        /// Gets the tagged members.
        /// </summary>
        /// <returns></returns>
        public Dictionary<Guid, string> GetMembers()
        {
            // Returns an empty dictionary when there is no stored record or the record has no
            // member map.
            return this._storedPost?.Members ?? new Dictionary<Guid, string>(); // default
        }

        /// <summary>
        /// Dispatches when the post has no proxy options, or when AllProxies membership differs
        /// from the toggle. For example, options containing AllProxies with the toggle off dispatch
        /// false.
        /// </summary>
        private async void OnShareWithParentsToggle()
        {
            if (Post.ProxyPublishOptions == null || Post.ProxyPublishOptions.Contains(ProxyPublishOption.AllProxies) != ShareWithParents)
            {
                await System.Threading.Tasks.Task.Run(() => _postsStore.Dispatch(new PostShareWithProxiesUpdated(PostId, ShareWithParents)));
            }
        }

        /// <summary>
        /// On focus, the buttons are hidden and a placeholder title is cleared on the main thread
        /// so the user types into an empty field. On blur, an empty field gets the placeholder
        /// back, and a changed value is dispatched.
        /// </summary>
        private async void OnPostTitleFocusChange(object param)
        {
            if (param is FocusEventArgs arg)
            {
                ActionItemsVisible = !arg.IsFocused;

                if (arg.IsFocused)
                {
                    if (PostTitle == PostTitlePlaceholder)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            PostTitle = string.Empty;
                        });
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(PostTitle))
                    {
                        PostTitle = PostTitlePlaceholder;
                    }
                    else if (PostTitle != Post.Title)
                    {
                        await System.Threading.Tasks.Task.Run(() =>
                            _postsStore.Dispatch(new TitleUpdated(PostId, PostTitle)));
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same focus rules as the title handler, but to the notes field and
        /// NotesUpdated.
        /// </summary>
        private async void OnNotesFocusChange(object param)
        {
            if (param is FocusEventArgs arg)
            {
                ActionItemsVisible = !arg.IsFocused;

                if (arg.IsFocused)
                {
                    if (Notes == NotesPlaceholder)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Notes = string.Empty;
                        });
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(Notes))
                    {
                        Notes = NotesPlaceholder;
                    }
                    else if (Notes != Post.Notes)
                    {
                        await System.Threading.Tasks.Task.Run(() =>
                            _postsStore.Dispatch(new NotesUpdated(PostId, Notes)));
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same focus rules as the title handler, but to the next-steps field and
        /// NextStepsUpdated.
        /// </summary>
        private async void OnNextStepsFocusChange(object param)
        {
            if (param is FocusEventArgs arg)
            {
                ActionItemsVisible = !arg.IsFocused;

                if (arg.IsFocused)
                {
                    if (NextSteps == NextStepsPlaceholder)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            NextSteps = string.Empty;
                        });
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(NextSteps))
                    {
                        NextSteps = NextStepsPlaceholder;
                    }
                    else if (NextSteps != Post.NextSteps)
                    {
                        await System.Threading.Tasks.Task.Run(() =>
                            _postsStore.Dispatch(new NextStepsUpdated(PostId, NextSteps)));
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches only when the bound date differs from the post's recorded date.
        /// </summary>
        private async void OnUpdateDateRecorded()
        {
            if (DateRecorded != Post.DateRecorded)
            {
                await System.Threading.Tasks.Task.Run(() =>
                    _postsStore.Dispatch(new DateRecordedUpdated(PostId, DateRecorded)));
            }
        }

        /// <summary>
        /// Only a Guid parameter opens the add-curriculum page, filtered by that id. Any other
        /// value does nothing.
        /// </summary>
        private async void OnAddCurriculumSelected(object param)
        {
            if (param is Guid showSpecificTargetsGuid)
            {
                await SafeNavigate(new AddCurriculumViewModel(PostId, showSpecificTargetsGuid));
            }
        }

        #endregion

        #region Utility

        /// <summary>
        /// Shows a message under the Attention title with a single OK button.
        /// </summary>
        private async Task DisplayErrorAlert(string message)
        {
            await DisplayAlert(AppResources.Attention, message, AppResources.OkButton);
        }

        /// <summary>
        /// Shows the exception's message under the Oops title with a single OK button.
        /// </summary>
        private async Task DisplayExceptionAlert(Exception ex)
        {
            await DisplayAlert(AppResources.Oops, ex.Message, AppResources.OkButton);
        }

        #endregion
    }
}
