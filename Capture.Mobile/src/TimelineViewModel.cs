using System;
using System.Reactive.Disposables;

using System.Threading.Tasks;
using WELVOTO.Mobile.Core.DependencyServices;
using WELVOTO.Mobile.Core.Extensions;
using WELVOTO.Mobile.Core.State;
using WELVOTO.Mobile.Core.Utils;
using WELVOTO.Mobile.Models;
using Capture.Mobile.Common;
using Capture.Mobile.Services;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.ViewModels;
using Capture.Mobile.Views;
using Xamarin.Forms;
using Xamvvm;
using WELVOTO.Mobile.Core.Sync;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Capture.Mobile.Resx;
using Plugin.Connectivity;
using Version.Plugin;
using Capture.Mobile.ViewModels.Extensions;
using Capture.Mobile.State.Posts.Events;
using Capture.Mobile.State.Posts;
using System.Windows.Input;
using Xamarin.Essentials;
using PostDetail = Capture.Mobile.Shared.ReadModels.PostDetail;

namespace Capture.Mobile
{
    /// <summary>
    /// Timeline of posts, optionally limited to posts whose Members include one member id. The list
    /// starts from the local store, grows through LoadNextItems, is rebuilt on refresh, and follows
    /// store events while the page is shown.
    /// </summary>
    public class TimelineViewModel : CaptureBasePageModel
    {
        private readonly IPostService _postService;
        private readonly ITimelineService _timelineService;
        private readonly IImageHelper _imageHelper;
        private IDisposable _postSubscription;
        private Capture.Mobile.State.Posts.PostDetailStore _postsStore;

        private readonly Guid? _memberIdFilter;

        private ObservableCollection<PostSummary> listItems;
        private ICommand viewDetailCommand;
        private string pendingPostsText;
        private ICommand createObservationCommand;
        private ICommand showPendingPostsCommand;
        private bool isPendingPosts;
        private bool diagnosticsEnabled;
        private List<PostSummary> _filteredPosts;
        private EmployeeSummary _loggedInEmployee;
        private Guid? _lastPostId;
        private List<PostSummary> _proxyPosts;
        private bool _isRefreshing;
        private ICommand addCommentsCommand;
        private ICommand likeCommand;
        private bool isSyncingPosts;
        private double syncProgressPercent;
        private int syncProgress;
        private string pageTitle;

        public ObservableCollection<PostSummary> ListItems
        {
            get => listItems;
            private set
            {
                if (Equals(listItems, value))
                {
                    return;
                }

                listItems = value;
                OnPropertyChanged(nameof(ListItems));
            }
        }

        public ICommand ViewDetailCommand
        {
            get => viewDetailCommand;
            private set
            {
                if (Equals(viewDetailCommand, value))
                {
                    return;
                }

                viewDetailCommand = value;
                OnPropertyChanged(nameof(ViewDetailCommand));
            }
        }

        public string PendingPostsText
        {
            get => pendingPostsText;
            set
            {
                if (string.Equals(pendingPostsText, value, StringComparison.Ordinal))
                {
                    return;
                }
                pendingPostsText = value;
                OnPropertyChanged(nameof(PendingPostsText));
            }
        }

        public ICommand CreateObservationCommand
        {
            get => createObservationCommand;
            private set
            {
                if (Equals(createObservationCommand, value))
                {
                    return;
                }

                createObservationCommand = value;
                OnPropertyChanged(nameof(CreateObservationCommand));
            }
        }

        public ICommand ShowPendingPostsCommand
        {
            get => showPendingPostsCommand;
            private set
            {
                if (Equals(showPendingPostsCommand, value))
                {
                    return;
                }

                showPendingPostsCommand = value;
                OnPropertyChanged(nameof(ShowPendingPostsCommand));
            }
        }

        public bool AccountOverdue { get; }

        public bool IsPendingPosts
        {
            get => isPendingPosts;
            private set
            {
                if (isPendingPosts == value)
                {
                    return;
                }

                isPendingPosts = value;
                OnPropertyChanged(nameof(IsPendingPosts));
            }
        }

        public bool DiagnosticsEnabled
        {
            get => diagnosticsEnabled;
            private set
            {
                if (diagnosticsEnabled == value)
                {
                    return;
                }

                diagnosticsEnabled = value;
                OnPropertyChanged(nameof(DiagnosticsEnabled));
            }
        }

        public ImageSource PlaceholderIcon { get; }

        public ImageSource CameraIcon { get; } = ResourceImage.CameraIconSvg;
        public ImageSource CommentIcon { get; } = ResourceImage.CommentIcon;

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                if (_isRefreshing == value)
                {
                    return;
                }
                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        /// <summary>
        /// Cleared when the server reports no more pages or while pending posts are shown; only a
        /// refresh sets it back.
        /// </summary>
        private bool hasMore = true;

        public ICommand RefreshPosts
        {
            get
            {
                // A new Command is returned on each read; the IsRefreshing check is what stops
                // overlapping refreshes.
                return new Command(async () =>
                {
                    if (IsRefreshing)
                    {
                        return;
                    }

                    IsRefreshing = true;

                    try
                    {
                        await PopulatePostList();
                    }
                    finally
                    {
                        // hasMore is restored even when the refresh throws, so paging can resume
                        // after a failed sync.
                        IsRefreshing = false;
                        hasMore = true;
                    }
                });
            }
        }

        /// <summary>
        /// Adds the next page. While the store holds posts past _lastPostId, up to 20 visible ones
        /// are added from the store. Once the cursor post is the last local one or is missing, the
        /// next 50 are fetched from the server and dispatched into the store rather than added
        /// here.
        /// </summary>
        public async Task LoadNextItems()
        {
            // IsRefreshing also serves as the paging lock, so a load never overlaps a refresh or
            // another load.
            if (!hasMore || IsRefreshing)
            {
                return;
            }
            IsRefreshing = true;

            var items = _postsStore?.GetState().OrderByDescending(x => x.DateRecorded).ToList();

            if (_memberIdFilter != null)
            {
                items = items.Where(x => x.Members.Keys.Contains(_memberIdFilter.Value)).ToList();
            }

            if (items != null)
            {
                var lastIndex = items.FindIndex(p => p.Id == _lastPostId);

                // An index of -1 covers both a null cursor and a cursor post that is no longer in
                // the store; either way _lastPostId is passed to the server as is.
                if (lastIndex == -1 || (items[lastIndex]?.Id == items.LastOrDefault()?.Id))
                {
                    if (_postService != null)
                    {
                        var paginatedPosts = await _postService?.ListPaginatedPosts(_lastPostId, PostSortField.CreatedDate, true, 50);

                        if (paginatedPosts != null)
                        {
                            if (paginatedPosts.Posts != null)
                            {
                                foreach (var item in paginatedPosts.Posts)
                                {
                                    if (item == null)
                                    {
                                        continue;
                                    }

                                    // Each dispatch runs off the calling thread and is awaited
                                    // before the next, so posts enter the store one at a time in
                                    // server order.
                                    await Task.Run(() =>
                                    {
                                        _postsStore?.Dispatch<PostDetailStore>(new PostAdded(item.ToUploadInfo(), false));
                                    });

                                }

                                // An empty page leaves the cursor where it was.
                                if (paginatedPosts.Posts.LastOrDefault() != null)
                                {
                                    _lastPostId = paginatedPosts.Posts.LastOrDefault()?.Id;
                                }
                            }

                            hasMore = paginatedPosts.HasMore;
                        }
                    }
                }
                else
                {
                    int count = 0;

                    var organisationMembers = App.State.MemberSummaries;
                    // Hidden posts are skipped without counting, so a page holds up to 20 visible
                    // posts and may scan many more.
                    foreach (var p in items.Skip(lastIndex + 1))
                    {
                        // Dont add posts that aren't visible to this employee
                        if (!p.IsVisibileToEmployee(_loggedInEmployee, organisationMembers))
                        {
                            continue;
                        }

                        await PrepareAndUpdateList(p);


                        count++;
                        if (count >= 20)
                        {
                            break;
                        }
                    }

                    // The cursor comes from the list's last item, which is ordered by Created, not
                    // from the last post scanned.
                    _lastPostId = ListItems.LastOrDefault()?.Id;
                }

            }

            IsRefreshing = false;
        }

        public ICommand AddCommentsCommand
        {
            get => addCommentsCommand;
            private set
            {
                if (Equals(addCommentsCommand, value))
                {
                    return;
                }

                addCommentsCommand = value;
                OnPropertyChanged(nameof(AddCommentsCommand));
            }
        }

        public ICommand LikeCommand
        {
            get => likeCommand;
            private set
            {
                if (Equals(likeCommand, value))
                {
                    return;
                }

                likeCommand = value;
                OnPropertyChanged(nameof(LikeCommand));
            }
        }

        public bool IsSyncingPosts
        {
            get => isSyncingPosts;
            private set
            {
                if (isSyncingPosts == value)
                {
                    return;
                }

                isSyncingPosts = value;
                OnPropertyChanged(nameof(IsSyncingPosts));
            }
        }

        public double SyncProgressPercent
        {
            get => syncProgressPercent;
            private set
            {
                if (syncProgressPercent == value)
                {
                    return;
                }

                syncProgressPercent = value;
                OnPropertyChanged(nameof(SyncProgressPercent));
            }
        }

        public int SyncProgress
        {
            get => syncProgress;
            private set
            {
                if (syncProgress == value)
                {
                    return;
                }

                syncProgress = value;
                OnPropertyChanged(nameof(SyncProgress));
            }
        }

        public string PageTitle
        {
            get => pageTitle;
            set
            {
                if (string.Equals(pageTitle, value, StringComparison.Ordinal))
                {
                    return;
                }
                pageTitle = value;
                OnPropertyChanged(nameof(PageTitle));
            }
        }


        /// <summary>
        /// With no member id, the timeline shows every visible post.
        /// </summary>
        public TimelineViewModel() : this(null)
        {

        }

        public TimelineViewModel(Guid? memberId)
        {
            if (memberId.HasValue)
            {
                _memberIdFilter = memberId.Value;
            }

            _postService = new PostService();
            _timelineService = new TimelineService();
            _imageHelper = DependencyService.Get<IImageHelper>();

            PlaceholderIcon = Device.RuntimePlatform == Device.Android ? ImageSource.FromFile("drawable/placeholder.png") : ResourceImage.PlaceholderImage;

            ListItems = new ObservableCollection<PostSummary>();

            AccountOverdue = App.State.AccountOverdue;

            ViewDetailCommand = this.GetNavigationCommand<PostDetailModel>((param) =>
            {
                var postId = (Guid)param;
                return _timelineService.GetPostDetailModel(postId);
            });
            // Reads _loggedInEmployee, which is set only in Init, so this command must not run
            // before Init.
            CreateObservationCommand = this.GetNavigationCommand<CreateObservationPageModel>((param) => new CreateObservationPageModel(Guid.Empty, _loggedInEmployee.UserId, _memberIdFilter));

            ShowPendingPostsCommand = new BaseCommand((param) =>
            {
                _proxyPosts = GetNonConvertedProxyPosts();

                if (_filteredPosts == null || _proxyPosts == null || !_proxyPosts.Any())
                {
                    return;
                }

                // Paging stops while the list shows only pending posts, until a refresh.
                hasMore = false;

                ListItems = new ObservableCollection<PostSummary>(_proxyPosts.OrderByDescending(x => x.Created).ToList());
            });

            AddCommentsCommand = new Command<object>(async (param) =>
            {
                await this.SafeNavigate(new PostDetailModel((Guid)param));

            });

            LikeCommand = new Command<object>(async (param) =>
            {
                // The list is not changed here; any update reaches it through the store
                // subscription made in Init.
                await Task.Run(() => { _postsStore?.Dispatch<PostDetailStore>(new Capture.Mobile.State.Posts.Events.UpdateUserLikes((Guid)param, _loggedInEmployee.UserId)); });
            });
        }

        /// <summary>
        /// The store and logged-in user are set before any filtering because visibility checks read
        /// both; the subscription is made last, after the first list is built.
        /// </summary>
        internal override async Task Init()
        {
            SyncProgressPercent = 0;

            // OnNavigateAway removes these handlers; running Init twice without it would add them
            // twice.
            SyncChangesService.SyncProgressUpdated += RestService_SyncProgressUpdated;
            SyncChangesService.SyncProgressStarted += RestService_SyncProgressStarted;

            var app = (App)Xamarin.Forms.Application.Current;
            _proxyPosts = new List<PostSummary>();

            if (app != null)
            {
                _postsStore = App.State?.Posts;
            }

            IsPendingPosts = false;

            _loggedInEmployee = CaptureSettings.Instance.LoggedInUser;

            _filteredPosts = new List<PostSummary>();

            DiagnosticsEnabled = DeviceSettings.Instance.EnableDiagnosticFeatures == true;


            var diagnosticsPostList = await GetDiagnosticsPostList();

            if (this._filteredPosts.Count == 0)
            {
                try
                {
                    // An AggregateException leaves _filteredPosts empty, so the list starts empty
                    // but the subscription is still made.
                    _filteredPosts = await this.GetFilteredPosts((p) => true, diagnosticsPostList);
                }
                catch (AggregateException)
                {
                }
            }
            if (this.ListItems != null && this._filteredPosts != null && this._filteredPosts.Any())
            {
                this._filteredPosts = this._filteredPosts.Where((PostSummary x) => x != null).ToList<PostSummary>();
                // This quick test skips the role check; GetNonConvertedProxyPosts applies it, and
                // the pending banner appears only if posts survive it.
                if (this._filteredPosts.Any<PostSummary>(delegate (PostSummary x)
                {
                    bool flag;
                    if (x.CreatedByProxy) {
                        var convertedToEmployeePostByUserId = x.ConvertedToEmployeePostByUserId;
                        if (convertedToEmployeePostByUserId == null)
                        {
                            flag = x.WorkflowStatus == PostWorkflowStatus.AwaitingConversion;
                        } else
                        {
                            flag = false;
                        }
                    } else {
                        flag = false;
                    }
                    return flag;
                }))
                {
                    this._proxyPosts = this.GetNonConvertedProxyPosts();

                    if (_proxyPosts?.Count > 0)
                    {
                        IsPendingPosts = true;
                        PendingPostsText = $"{_proxyPosts.Count} {AppResources.PendingPosts}";
                    }
                }

                // With a member filter, the first pass only feeds the pending count; the list is
                // cleared and refilled from the member's posts.
                if (this._memberIdFilter != null)
                {
                    this.ListItems.Clear();
                    this._filteredPosts = await this.GetFilteredPosts((PostDetailWithUploadInfo p) => p.Members != null && p.Members.Keys.Contains<Guid>(this._memberIdFilter.Value), diagnosticsPostList);
                }
                // Equal counts are taken to mean the list is already filled. UpdateList places
                // items by Created, whatever order they come in.
                if (this._filteredPosts != null && this._filteredPosts.Count != this.ListItems.Count)
                {
                    foreach (PostSummary item in this._filteredPosts)
                    {
                        this.UpdateList(item, null);
                    }
                }
                // The oldest item in the list becomes the starting cursor for LoadNextItems.
                PostSummary post = this.ListItems?.LastOrDefault<PostSummary>();
                if (post != null)
                {
                    this._lastPostId = this.ListItems?.LastOrDefault<PostSummary>()?.Id;
                }
            }

            // The async lambda is not awaited by Subscribe, so events can be handled concurrently.
            // Each visible post is inserted or updated through PrepareAndUpdateList.
            _postSubscription = _postsStore?.ObserveWithEvents().Subscribe(async (itemAndEvent) =>
            {
                if (itemAndEvent == null)
                {
                    return;
                }
                var item = itemAndEvent.Item1;
                var ev = itemAndEvent.Item2;

                if (item != null)
                {
                    var organisationMembers = App.State.MemberSummaries;

                    // Only add posts that are visible to this user
                    if (item.IsVisibileToEmployee(_loggedInEmployee, organisationMembers))
                        await PrepareAndUpdateList(item, ev);
                }
            });
        }

        /// <summary>
        /// Null unless diagnostics are on; each call fetches the newest 200 posts from the server
        /// again, with nothing cached.
        /// </summary>
        private async Task<List<PostDetail>?> GetDiagnosticsPostList()
        {
            var diagnosticsPostList = DiagnosticsEnabled ?
                (await new PostService().ListPaginatedPosts(null, PostSortField.CreatedDate, true, 200))?.Posts :
                null;

            return diagnosticsPostList;
        }

        /// <summary>
        /// Takes only the 10 most recently recorded matching posts; the rest arrive through
        /// LoadNextItems.
        /// </summary>
        private async Task<List<PostSummary>> GetFilteredPosts(Func<PostDetailWithUploadInfo, bool> filterPredicate, List<PostDetail>? diagnosticsPostList)
        {
            var organisationMembers = App.State.MemberSummaries;

            var posts = _postsStore?.GetState().Where(p => p != null
                                                && filterPredicate(p)
                                                  && p.IsVisibileToEmployee(_loggedInEmployee, organisationMembers)
            ).OrderByDescending(x => x.DateRecorded).Take(10);


            var pagedPosts = posts.ToList();

            var preparedPosts = await ConvertPosts(pagedPosts, diagnosticsPostList);
            return preparedPosts;
        }

        private async Task<List<PostSummary>> ConvertPosts(List<PostDetailWithUploadInfo> postDetails, List<PostDetail>? diagnosticsPostList)
        {
            // Posts are prepared concurrently. Task.WhenAll keeps input order, so the list stays
            // newest first; nulls are dropped, and for duplicate ids the first one is kept.
            var preparedPosts = (await Task.WhenAll(postDetails.Select(async post =>
                {
                    var preparedViewModel = await PostExtensions.PrepareAsVM(post, _imageHelper);

                    if (preparedViewModel != null)
                    {
                        AddDiagnosticInfo(post, diagnosticsPostList, preparedViewModel);
                    }

                    return preparedViewModel;
                }
                )))
                .Where(p => p != null)
                .GroupBy(p => p.Id)
                .Select(gp => gp.First()).ToList();

            return preparedPosts;
        }

        private void RestService_SyncProgressStarted(object sender, EventArgs e)
        {
            IsSyncingPosts = true;
        }

        private async Task PrepareAndUpdateList(PostDetailWithUploadInfo p, Event? ev = null)
        {
            var preparedViewModel = await PostExtensions.PrepareAsVM(p, _imageHelper);

            if (preparedViewModel != null && ListItems != null)
            {
                var diagnosticsPostList = await GetDiagnosticsPostList();
                AddDiagnosticInfo(p, diagnosticsPostList, preparedViewModel);

                UpdateList(preparedViewModel, ev);
            }
        }

        private void UpdateList(PostSummary preparedViewModel, Event? ev = null)
        {
            try
            {
                var index = new List<PostSummary>(ListItems.ToList()).FirstIndexOf(p => p != null && p.Id == preparedViewModel.Id);

                if (index == -1)
                {
                    // New posts are inserted with a newer-than test on Created as the ordering.
                    ListItems.Insert(preparedViewModel, (a, b) => a != null && b != null && a.Created > b.Created);
                }
                else if (ev != null)
                {
                    ListItems[index].UpdateItem(preparedViewModel, ev);
                }
                else
                {
                    ListItems[index] = preparedViewModel;
                }

                // Only proxy posts can change the count. The text is refreshed only while at least
                // one is pending, and IsPendingPosts is left as it is.
                if (preparedViewModel.CreatedByProxy == true)
                {
                    _proxyPosts = GetNonConvertedProxyPosts();

                    if (_proxyPosts?.Count > 0)
                    {
                        PendingPostsText = $"{_proxyPosts.Count} {AppResources.PendingPosts}";
                    }
                }

            }
            catch (Exception)
            {
            }
        }

        private void AddDiagnosticInfo(PostDetailWithUploadInfo post, List<PostDetail>? diagnosticsPostList, PostSummary preparedViewModel)
        {
            if (!DiagnosticsEnabled)
                return;

            if (diagnosticsPostList == null)
                return;

            if (preparedViewModel == null)
                return;

            var matchingServersidePost = diagnosticsPostList.FirstOrDefault(lookup => lookup.Id == post.Id);
            if (matchingServersidePost != null)
            {
                var comparisonString = PostExtensions.Compare(post, matchingServersidePost);
                preparedViewModel.DiagnosticInfo = comparisonString;

                // An empty comparison means the local and server copies agree. A post outside the
                // server's newest 200 is marked unsynced.
                preparedViewModel.DiagnosticSynced = comparisonString == string.Empty;
            }
            else
            {
                preparedViewModel.DiagnosticSynced = false;
            }
        }

        internal override void OnNavigateAway()
        {
            // Detaching here and disposing the subscription stops sync progress and store events
            // from reaching a page that is gone.
            SyncChangesService.SyncProgressUpdated -= RestService_SyncProgressUpdated;
            SyncChangesService.SyncProgressStarted -= RestService_SyncProgressStarted;
            _postSubscription?.Dispose();

            base.OnNavigateAway();
        }

        /// <summary>
        /// Runs a full sync first, then rebuilds the whole list from the store into a new
        /// collection instance.
        /// </summary>
        async Task PopulatePostList()
        {

            _filteredPosts = new List<PostSummary>();

            await SyncChangesService.SyncChanges((App.Current as App).AppSyncService);

            var diagnosticsPostList = await GetDiagnosticsPostList();

            var currentPosts = _postsStore?.GetState().ToList();

            if (_memberIdFilter != null)
            {
                currentPosts = currentPosts.Where(x => x.Members != null && x.Members.ContainsKey(_memberIdFilter.Value)).ToList();
            }

            List<PostSummary> posts = new List<PostSummary>();

            if (currentPosts != null)
            {
                var organisationMembers = App.State.MemberSummaries;

                foreach (var post in currentPosts)
                {
                    if (post != null && post.IsVisibileToEmployee(_loggedInEmployee, organisationMembers))
                    {
                        var preparedPost = await PostExtensions.PrepareAsVM(post, _imageHelper);

                        if (preparedPost != null)
                        {
                            AddDiagnosticInfo(post, diagnosticsPostList, preparedPost);
                            posts.Add(preparedPost);
                        }
                    }
                }
            }

            // Duplicates by id are dropped, keeping the first, and the rest are sorted newest
            // Created first.
            _filteredPosts =
                posts
                .GroupBy(p => p.Id)
                .Select(gp => gp.First())
                .OrderByDescending(x => x.Created)
                .ToList();

            // download post changes
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                // Only the 20 newest posts are resynchronised. Each task is fire-and-forget, so
                // its exceptions go unobserved.
                var ids = _filteredPosts.Take(20).Select(p => p.Id).ToList();

                foreach (var postId in ids)
                {
                    _ = Task.Run(() => this._postsStore.SyncronisePost(postId, false, null));
                }
            }

            ListItems = new ObservableCollection<PostSummary>(_filteredPosts);
        }

        private List<PostSummary>? GetNonConvertedProxyPosts()
        {
            var proxyPosts = _filteredPosts
                ?.Where(x => x != null && x.CreatedByProxy && x.ConvertedToEmployeePostByUserId == null && x.WorkflowStatus == PostWorkflowStatus.AwaitingConversion);

            // When Roles is null the comparison is false, so the key-people filter is skipped, as
            // it is for an admin.
            if (_loggedInEmployee.Roles?.Contains(OrganisationRole.Admin) == false)
            {
                proxyPosts = proxyPosts?.Where(x => x.MemberSummaries != null && x.MemberSummaries.Any(m => m != null && m.KeyPeopleIds.Contains(_loggedInEmployee.Id)));
            }

            return proxyPosts?.ToList();
        }

        void RestService_SyncProgressUpdated(object sender, double e)
        {
            SyncProgressPercent = e;
            // e is read as a fraction: 0.456 gives 46. Syncing counts as finished once it rounds
            // to 100, at about 0.995.
            SyncProgress = (int)System.Math.Round(e * 100);
            if (SyncProgress >= 100)
            {
                IsSyncingPosts = false;
            }
        }
    }
}
