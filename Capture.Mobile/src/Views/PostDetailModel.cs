/*
 * Backs a post detail screen. Init reads the post from the shared posts store, syncs it from the
 * server once, and converts it and its linked posts into view models. It then builds the comment
 * list and subscribes to store events for this post. Commands send comment add, edit and delete,
 * conversion and deletion actions to the store as dispatches, and the store subscription rebuilds
 * the comment list when those events arrive. OnNavigateAway ends the subscription, so Init and
 * OnNavigateAway bracket the page's time on screen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Capture.Mobile.Common;
using Capture.Mobile.Extensions;
using Capture.Mobile.Resx;
using Capture.Mobile.Services;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.State.Posts;
using Capture.Mobile.State.Posts.Events;
using Capture.Mobile.ViewModels;
using Capture.Mobile.ViewModels.Extensions;
using WELVOTO.Mobile.Core.Extensions;
using WELVOTO.Mobile.Core.State;
using Xamarin.Forms;
using Extensions = Capture.Mobile.ViewModels.Extensions.CommentExtensions;
using Xamvvm;

namespace Capture.Mobile.Views
{
    /// <summary>
    /// Comment plus display data for one row; instances are produced by ToCommentViewModel, which
    /// gets the logged-in user and the post author.
    /// </summary>
    public class CommentViewModel : Comment
    {
        public bool IsEditable { get; set; }
        public string AvatarBackground { get; set; }
        public Avatar ProfileAvatar { get; set; }
        public string Initials { get; set; }
    }

    /// <summary>
    /// State is loaded in Init, not in the constructor; until Init finishes, Post is null and
    /// Loading stays true.
    /// </summary>
    public class PostDetailModel : CaptureBasePageModel
    {
        public Guid LoggedInUserId { get; }

        private Post _post;

        public Post Post
        {
            get => _post;
            private set
            {
                if (Equals(_post, value))
                {
                    return;
                }

                _post = value;
                OnPropertyChanged();
            }
        }
        private ObservableCollection<Post> _linkedPosts;

        public ObservableCollection<Post> LinkedPosts
        {
            get => _linkedPosts;
            private set
            {
                if (Equals(_linkedPosts, value))
                {
                    return;
                }

                _linkedPosts = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Id the next AddComment will send: a fresh Guid for a new comment, or the existing
        /// comment's Id while editing.
        /// </summary>
        private Guid _commentId;

        public Guid CommentId
        {
            get => _commentId;
            private set
            {
                if (_commentId == value)
                {
                    return;
                }

                _commentId = value;
                OnPropertyChanged();
            }
        }

        private string _commentText;

        public string CommentText
        {
            get => _commentText;
            set
            {
                if (string.Equals(_commentText, value, StringComparison.CurrentCulture))
                {
                    return;
                }

                _commentText = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Decides whether AddComment dispatches CommentUpdated (true) or CommentAdded (false);
        /// reset after each send and in Initialise.
        /// </summary>
        private bool EditCommentMode;

        private ICommand _editPostCommand;
        private ICommand _editCommentCommand;
        private ICommand _viewFullScreenCommand;
        private int _position;
        private bool _loading;

        public ICommand EditPostCommand
        {
            get => _editPostCommand;
            private set
            {
                if (Equals(_editPostCommand, value))
                {
                    return;
                }

                _editPostCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand EditCommentCommand
        {
            get => _editCommentCommand;
            private set
            {
                if (Equals(_editCommentCommand, value))
                {
                    return;
                }

                _editCommentCommand = value;
                OnPropertyChanged();
            }
        }
        public ICommand ViewFullScreenCommand
        {
            get => _viewFullScreenCommand;
            private set
            {
                if (Equals(_viewFullScreenCommand, value))
                {
                    return;
                }

                _viewFullScreenCommand = value;
                OnPropertyChanged();
            }
        }

        public int Position
        {
            get => _position;
            set
            {
                if (_position == value)
                {
                    return;
                }

                _position = value;
                OnPropertyChanged();
            }
        }

        public bool Loading
        {
            get => _loading;
            set
            {
                if (_loading == value)
                {
                    return;
                }

                _loading = value;
                OnPropertyChanged();
            }
        }

        public ImageSource VideoThumbnail { get; } = ResourceImage.VideoThumbnail;
        public ImageSource SendIcon { get; } = ResourceImage.SendIcon;

        private ObservableCollection<CommentViewModel> _comments;

        public ObservableCollection<CommentViewModel> Comments
        {
            get => _comments;
            private set
            {
                if (Equals(_comments, value))
                {
                    return;
                }

                _comments = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Raised with true at the end of Initialise, once Post, its commands and the conversion
        /// flag are set.
        /// </summary>
        public event EventHandler<bool> ModelReady;

        private readonly Guid _postId;
        private readonly ITimelineService _timelineService;

        private PostDetailStore _postsStore;

        private IDisposable _postSubscription;
        /// <summary>
        /// Keeps SyncronisePost from running again on a later Init once it has reported a change.
        /// </summary>
        private bool _postSyncedFromServer;
        private bool _isPostToConvert;

        /// <summary>
        /// Drives the conversion prompt; only Initialise sets it true, and the convert and delete
        /// actions set it back to false.
        /// </summary>
        public bool IsPostToConvert
        {
            get => _isPostToConvert;
            private set
            {
                if (_isPostToConvert == value)
                {
                    return;
                }

                _isPostToConvert = value;
                OnPropertyChanged();
            }
        }

        private ICommand _convertToOrganisationPostCommand;
        private ICommand _doNotConvertToOrganisationPostCommand;
        private ICommand _neverConvertToOrganisationPostCommand;

        public ICommand ConvertToOrganisationPostCommand
        {
            get => _convertToOrganisationPostCommand;
            private set
            {
                if (Equals(_convertToOrganisationPostCommand, value))
                {
                    return;
                }

                _convertToOrganisationPostCommand = value;
                OnPropertyChanged();
            }
        }
        public ICommand DoNotConvertToOrganisationPostCommand
        {
            get => _doNotConvertToOrganisationPostCommand;
            private set
            {
                if (Equals(_doNotConvertToOrganisationPostCommand, value))
                {
                    return;
                }

                _doNotConvertToOrganisationPostCommand = value;
                OnPropertyChanged();
            }
        }
        public ICommand NeverConvertToOrganisationPostCommand
        {
            get => _neverConvertToOrganisationPostCommand;
            private set
            {
                if (Equals(_neverConvertToOrganisationPostCommand, value))
                {
                    return;
                }

                _neverConvertToOrganisationPostCommand = value;
                OnPropertyChanged();
            }
        }


        private ICommand _addCommentCommand;

        public ICommand AddCommentCommand
        {
            get => _addCommentCommand;
            private set
            {
                if (Equals(_addCommentCommand, value))
                {
                    return;
                }

                _addCommentCommand = value;
                OnPropertyChanged();
            }
        }

        private ICommand _viewLinkedObservationCommand;

        public ICommand ViewLinkedObservationCommand
        {
            get => _viewLinkedObservationCommand;
            private set
            {
                if (Equals(_viewLinkedObservationCommand, value))
                {
                    return;
                }

                _viewLinkedObservationCommand = value;
                OnPropertyChanged();
            }
        }

        public PostDetailModel(Guid postId)
        {
            // Cleared at the end of Init only when the app state is present.
            Loading = true;
            _postId = postId;
            _timelineService = new TimelineService();

            LoggedInUserId = WELVOTO.Mobile.Core.State.DeviceSettings.Instance.UserId;
            // Pre-generated so that a new comment has its Id before it is sent.
            CommentId = Guid.NewGuid();
            Comments = new ObservableCollection<CommentViewModel>();
            EditCommentCommand = new Command<CommentViewModel>(async x =>
            {
                // Comment exists under another user or post
                if (LoggedInUserId != x.UserId && LoggedInUserId != Post.CreatedByUserId)
                {
                    return;
                }

                // The sheet returns the tapped label, so the branches below compare it against the
                // same resource strings.
                var result = await ((Page)this.GetCurrentPage()).DisplayActionSheet(AppResources.EditOptions, AppResources.CancelButton, null,
                    AppResources.Edit, AppResources.Delete);

                if (result == AppResources.Edit) // If result is edit, set text box into edit (comment) mode
                {
                    CommentText = x.Body;
                    // Reusing the comment's own Id makes the next AddComment update this comment
                    // instead of creating a new one.
                    CommentId = x.Id;
                    EditCommentMode = true;
                }
                else if (result == AppResources.Delete) // if result is delete, delete comment.
                {
                    // Only the store is changed here; the Comments list is refreshed later by the
                    // CommentRemoved handler in the Init subscription.
                    await Task.Run(() => { _postsStore.Dispatch<PostDetailStore>(new CommentRemoved(Post.Id, x.Id)); });
                }
            });

            AddCommentCommand = new BaseCommand(async a => { await AddComment(); });

            ViewFullScreenCommand = new BaseCommand(async param =>
            {
                // Non-Guid parameters are ignored, so the page opens only for a tapped artifact
                // id.
                if (param is Guid id)
                {
                    var page = this.GetPageFromCache(new FullScreenModel(id, Post.Artifacts));
                    await this.PushModalPageAsync(page);
                }
            });
            ViewLinkedObservationCommand = GetNavigationCommand(param =>
            {
                // Expects a Guid parameter; any other type throws on this cast.
                var postId = (Guid) param;
                return _timelineService.GetPostDetailModel(postId);
            });

            ConvertToOrganisationPostCommand = new BaseCommand(async param => { await ConvertToEmployeePost(); });
            DoNotConvertToOrganisationPostCommand = new BaseCommand(async param =>
            {
                // Leaves the post unchanged and returns to the timeline.
                await this.SafeNavigate<TimelineViewModel>();
            });
            NeverConvertToOrganisationPostCommand = new BaseCommand(async param => { await DeleteUnconvertedPost(); });
        }

        internal override async Task Init()
        {
            // The pattern match binds App.State to state so it is read only once.
            if (App.Current != null && App.State is var state && state != null)
            {
                _postsStore = state.Posts;

                var post = _postsStore.GetItem(_postId);

                if (post != null)
                {
                    // Sync runs only if no earlier sync reported a change; a 60 second timeout is
                    // passed.
                    if (!_postSyncedFromServer)
                    {
                        var postChanged =
                            await _postsStore.SyncronisePost(_postId, false, TimeSpan.FromSeconds(60));

                        if (postChanged)
                        {
                            _postSyncedFromServer = true;
                            // Falls back to the cached copy if the store no longer returns the
                            // item after syncing.
                            post = _postsStore.GetItem(_postId) ?? post;
                        }
                    }

                    Post = await post.PostDetailReadModelToPostViewModel();

                    // LinkedPosts is left unset when there are no linked ids.
                    if (Post.LinkedPostGuids is {Count: > 0})
                    {
                        // Only linked posts already in the local store are shown; ids with no
                        // stored item are skipped.
                        var linkedPosts =
                            _postsStore.GetItems(p => p != null && Post.LinkedPostGuids.Contains(p.Id));

                        var linkedPostViwModels = new List<Post>();

                        // Converted one at a time, so the list keeps the store's order.
                        foreach (var linkedPost in linkedPosts)
                        {
                            linkedPostViwModels.Add(await linkedPost.PostDetailReadModelToPostViewModel());
                        }

                        LinkedPosts = new ObservableCollection<Post>(linkedPostViwModels);
                    }

                    // Built from the store item rather than from Post, because GetPostComments
                    // needs the item's CreatedByUserId.
                    Comments = await GetPostComments(post);

                    Initialise();
                }

                Loading = false;
            }

            // Events for other posts are filtered out by id; only comment events cause a rebuild.
            _postSubscription = _postsStore.ObserveWhereWithEvents(x => x.Id == _postId)
                .Subscribe(async postTuple =>
                {
                    var (post, e) = postTuple;

                    if (post != null && e != null)
                    {
                        if (e is CommentAdded or CommentUpdated or CommentRemoved)
                        {
                            // Both the Post's own comment list and the displayed Comments are
                            // replaced, keeping the two in step after every comment change.
                            Post.Comments = new ObservableCollection<Comment>(post.Comments ??
                                                                              new List<Comment>());
                            Comments = await GetPostComments(post);
                        }
                    }
                });

            await base.Init();
        }

        private void Initialise()
        {
            // The final true argument is passed through unchanged to the summary formatter.
            Post.FormattedSummaryText = Utils.GetFormattedPostSummaryText(Post.Members, Post.CreatedByUserDisplayName,
                Post.SelectedEmployeePublishOption, Post.WorkflowStatus, true);
            EditCommentMode = false;

            if (Post.CreatedByProxy)
            {
                var convertedToEmployeePostByUserIdNullable = Post.ConvertedToEmployeePostByUserId;

                // Example: a proxy-created post with no converter and status AwaitingConversion,
                // viewed by a Publisher, sets IsPostToConvert true; the same post viewed by a user
                // with neither role does not.
                if (convertedToEmployeePostByUserIdNullable == null
                    && Post.WorkflowStatus == PostWorkflowStatus.AwaitingConversion)
                {
                    if (CaptureSettings.Instance.LoggedInUser.Roles.Contains(OrganisationRole.CredentialOwner) ||
                        CaptureSettings.Instance.LoggedInUser.Roles.Contains(OrganisationRole.Publisher))
                    {
                        IsPostToConvert = true;
                    }
                }
            }

            // Gives each artifact the commands it needs from this page model; skipped when
            // Artifacts is null.
            if (Post.Artifacts is {} artifacts)
            {
                artifacts.AssignArtifactCommands<PostDetailModel>(this);
            }

            // Created here rather than in the constructor because it captures Post.Id, which is
            // unknown before Init.
            EditPostCommand = this.GetNavigationCommand(param =>
                new CreateObservationPageModel(Post.Id, LoggedInUserId));

            ModelReady?.Invoke(this, true);
        }

        internal override void OnNavigateAway()
        {
            // Stops store events from rebuilding comments after the page is left.
            _postSubscription?.Dispose();
            this.RemovePageTypeFromCache();

            base.OnNavigateAway();
        }

        private async Task<ObservableCollection<CommentViewModel>> GetPostComments(PostDetailWithUploadInfo post)
        {
            CommentViewModel[] comments = null;

            // Null post or null or empty comment list gives an empty collection, never null.
            if (post?.Comments is {Count: > 0})
            {
                comments =
                    await Task.WhenAll(post.Comments.Select(async c => await c.ToCommentViewModel(LoggedInUserId, post.CreatedByUserId)));
            }

            return new ObservableCollection<CommentViewModel>(comments ?? new CommentViewModel[] { });
        }

        private async Task AddComment()
        {
            // Empty text does nothing and shows no alert.
            if (!string.IsNullOrEmpty(CommentText))
            {
                const int maxLength = 1500;

                // Length is measured before trimming, so "  hi" (4 characters) passes and is sent
                // as "hi"; 1501 characters shows the alert and keeps the text for editing.
                if (string.IsNullOrWhiteSpace(CommentText) || CommentText.Length > maxLength)
                {
                    await DisplayAlert(AppResources.Oops, "Max length cannot exceed 1500 characters",
                        AppResources.OkButton);
                    return;
                }

                CommentText = CommentText.Trim();

                var user = CaptureSettings.Instance.LoggedInUser;
                // Author fields come from the logged-in user, including when an existing comment
                // is updated.
                var newComment = new Comment
                {
                    Id = CommentId,
                    Body = CommentText,
                    UserId = user.UserId,
                    UserDisplayName = user.DisplayName
                };

                // The dispatched event is what the Init subscription later reacts to, refreshing
                // Comments.
                if (EditCommentMode)
                {
                    await Task.Run(() => { _postsStore.Dispatch<PostDetailStore>(new CommentUpdated(_postId, newComment)); });
                }
                else
                {
                    await Task.Run(() => { _postsStore.Dispatch<PostDetailStore>(new CommentAdded(_postId, newComment)); });
                }

                // Resets the input so the next send is a new comment with a new Id.
                CommentText = string.Empty;
                CommentId = Guid.NewGuid();
                EditCommentMode = false;

                await _completedTask;
            }
        }

        private async Task ConvertToEmployeePost()
        {
            // The store is marked converted before the page moves on to the edit screen.
            await Task.Run(() =>
            {
                _postsStore.Dispatch<PostDetailStore>(new ConvertedToEmployeePost(_postId, Post.CreatedByUserId));
            });

            // Opens the edit screen for this post with the current user.
            await this.Navigate(new CreateObservationPageModel(_postId, LoggedInUserId));
            Utils.SendDataToAmplitude("PostDetailPage_ConvertToOrganisationPost_Click");
            IsPostToConvert = false;
        }

        private async Task DeleteUnconvertedPost()
        {
            await Task.Run(() =>
            {
                // This status update is what deletes the unconverted post.
                _postsStore.Dispatch<PostDetailStore>(new WorkflowStatusUpdated(_postId,
                    PostWorkflowStatus.DeletedByCredentialOwnerWhenProxyPost));
            });

            // Goes back to the timeline after the deletion is dispatched.
            await this.SafeNavigate<TimelineViewModel>();
            Utils.SendDataToAmplitude("PostDetailPage_ConvertToOrganisationPost_Click");
            IsPostToConvert = false;
        }
    }
}
