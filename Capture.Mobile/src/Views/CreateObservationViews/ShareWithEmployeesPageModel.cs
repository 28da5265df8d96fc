/*
 * Drives the screen that decides how one post is shared with employees: by a publish option, or by
 * individual employees, groups or roles. Init takes the post and employee stores from the app
 * state, renders the post once and subscribes to later store changes for that post. UpdateView
 * turns each emitted post into the readable option list, the selected option index and a
 * shared-with summary label. The share and unshare methods only dispatch events to the post store.
 * The resulting change comes back through the subscription into UpdateView. The subscription stays
 * open until DisposeOfSubscription is called.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Capture.Mobile.Common;
using Capture.Mobile.Controls;
using Capture.Mobile.Resx;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.State.Employees;
using Capture.Mobile.State.Posts;
using Capture.Mobile.State.Posts.Events;
using Capture.Mobile.ViewModels;
using Capture.Mobile.ViewModels.Extensions;
using WELVOTO.Mobile.Core.Extensions;
using WELVOTO.Mobile.Core.Localisation;
using WELVOTO.Mobile.Core.State;
using Xamarin.Forms;

namespace Capture.Mobile.Views.CreateObservationViews
{
    public class ShareWithEmployeesPageModel : CaptureBasePageModel
    {
        private List<string> _publishOptions;
        private ObservableCollection<string> _readablePublishOptions;
        private int _selectedItem;
        private PostDetailStore _postsStore;
        private EmployeeStore _employeeStore;
        private Post _currentPost;
        /// <summary>
        /// Only exposed through WrappedItems, which raises a change notification when replaced.
        /// </summary>
        private List<WrappedSelection<Shared.ReadModels.EmployeeSummary>> _publisheeList;
        
        private readonly Guid _postId;
        /// <summary>
        /// A local copy of the post's publish option, returned by GetPublishOption. It is set
        /// straight away by SetEmployeePublishOption and overwritten from the store on each
        /// UpdateView.
        /// </summary>
        private EmployeePublishOption _publishOption;
        private IDisposable _postSubscription;
        private readonly IResourceContainer _resourceContainer;
        
        #region Members
        public List<string> PublishOptions
        {
            get => _publishOptions;
            set
            {
                if (Equals(_publishOptions, value))
                {
                    return;
                }

                _publishOptions = value;
                OnPropertyChanged(nameof(PublishOptions));
            }
        }

        /// <summary>
        /// Raised with true at the end of Init, after the first render and after the subscription
        /// is in place.
        /// </summary>
        public event EventHandler<bool> ModelReady;

        public ObservableCollection<string> ReadablePublishOptions
        {
            get => _readablePublishOptions;
            set
            {
                if (Equals(_readablePublishOptions, value))
                {
                    return;
                }

                _readablePublishOptions = value;
                OnPropertyChanged(nameof(ReadablePublishOptions));
            }
        }
        
        public int SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (_selectedItem == value)
                {
                    return;
                }

                _selectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
            }
        }

        public Post CurrentPost
        {
            get => _currentPost;
            set
            {
                if (Equals(_currentPost, value))
                {
                    return;
                }

                _currentPost = value;
                OnPropertyChanged(nameof(CurrentPost));
            }
        }
        
        public List<WrappedSelection<Shared.ReadModels.EmployeeSummary>> WrappedItems
        {
            get => _publisheeList;
            set
            {
                if (Equals(_publisheeList, value))
                {
                    return;
                }

                _publisheeList = value;
                OnPropertyChanged(nameof(WrappedItems));
            }
        }

        #endregion

        #region Ctor & Init
        public ShareWithEmployeesPageModel(Guid postId)
        {
            _postId = postId;
            // Holds the enum values' names in the order the helper returns them. UpdateView finds
            // option positions here with IndexOf on an enum value's ToString.
            PublishOptions = Utils.ConvertEnumToList<EmployeePublishOption>();
            // Resources are looked up by the enum value's name, as the IndividualEmployees label
            // shows.
            _resourceContainer = new ResourceContainer(typeof(App), "Capture.Mobile.Resx.AppResources");
        }

        internal override async Task Init()
        {
            if (App.Current is App exisitngApp)
            {
                var state = App.State;
                if (state != null)
                {
                    _postsStore = state.Posts;
                    _employeeStore = state.Employees;

                    var currentPost = _postsStore.GetItem(_postId);
                    await UpdateView(currentPost);
                }
            }

            // The subscription handle is kept so DisposeOfSubscription can end it; until then
            // every store change for this post re-runs UpdateView.
            _postSubscription = _postsStore.ObserveWhere(x => x.Id == _postId)
                .Subscribe(async post =>
                {
                    await UpdateView(post);
                });

            await base.Init();
            ModelReady?.Invoke(this, true);
        }

        private async Task UpdateView(PostDetailWithUploadInfo post)
        {
            if (post == null)
            {
                return;
            }
            // The readable list is built index-aligned with PublishOptions, which lets the
            // IndividualEmployees slot be found by its position in PublishOptions.
            var lstEmployeePublishOptions = Utils.ConvertEnumToReadableList<EmployeePublishOption>();

            // The readable list is index-aligned with PublishOptions. The IndividualEmployees slot
            // is replaced with its resource string, plus the AndKeyPeople suffix when a member has
            // key people. That check reads CurrentPost before it is reassigned below, so it sees
            // the post from the previous update.
            var index = PublishOptions.IndexOf(EmployeePublishOption.IndividualEmployees.ToString());
            if (index >= 0)
            {
                lstEmployeePublishOptions[index] = _resourceContainer.GetString(EmployeePublishOption.IndividualEmployees.ToString());

                if (CurrentPost?.Members != null && CurrentPost.Members.Any() && CurrentPost.Members.Any(x =>
                        x.KeyPeopleIds != null && x.KeyPeopleIds.Any()))
                {
                    lstEmployeePublishOptions[index] = lstEmployeePublishOptions[index] + " " +
                                                       AppResources.AndKeyPeople;
                }
            }

            // The employee store is passed in so the view model can use employee data for this
            // post.
            CurrentPost = await post.PostDetailReadModelToPostViewModel(_employeeStore);
            _publishOption = post.EmployeePublishOption;

            // The readable options are created only on the first update; later updates build a new
            // list but leave this collection unchanged.
            if (ReadablePublishOptions == null)
            {
                ReadablePublishOptions = new ObservableCollection<string>(lstEmployeePublishOptions);
            }

            // Only an index above 0 is applied. If the post's option is the first enum value,
            // IndexOf gives 0 and SelectedItem keeps its current value, which is 0 when the page
            // first loads. An unknown value gives -1 and is ignored the same way.
            var elementIndex = PublishOptions.IndexOf(post.EmployeePublishOption.ToString());
            if (elementIndex > 0)
            {
                SelectedItem = elementIndex;
            }

            // The summary is rebuilt on every update from the new CurrentPost. AndKeyPeople is
            // appended when any member has a non-empty KeyPeopleIds.
            SharedObservationSummary = CurrentPost.GetFullSharedLabelText();
            if (CurrentPost.Members != null &&
                CurrentPost.Members.Any(x => x.KeyPeopleIds != null && x.KeyPeopleIds.Count > 0))
            {
                SharedObservationSummary = SharedObservationSummary + " " + AppResources.AndKeyPeople;
            }
        }

        #endregion

        #region Share Observation Functions
        /// <summary>
        /// The dispatch runs on a thread-pool task that is not awaited, so this returns before the
        /// store changes. The Amplitude event is sent regardless of the dispatch's outcome.
        /// </summary>
        public void ShareWithEmployee(Guid employeeId)
        {
            Task.Run(() =>
            {
                _postsStore.Dispatch<PostDetailStore>(new ShareWithEmployee(_postId, employeeId));
            });

            Utils.SendDataToAmplitude("ShareWithEmployeesPage_ShareWithEmployee_Click");
        }

        public void UnShareWithEmployee(Guid employeeId)
        {
            Task.Run(() =>
            {
                _postsStore.Dispatch<PostDetailStore>(new UnShareWithEmployee(_postId, employeeId));
            });

            Utils.SendDataToAmplitude("ShareWithEmployeesPage_UnShareWithEmployee_Click");
        }

        public void SetEmployeePublishOption(EmployeePublishOption publishOption)
        {
            // Stored locally before dispatching, so GetPublishOption reflects the choice before
            // the store's update reaches UpdateView.
            _publishOption = publishOption;
            Task.Run(() =>
            {
                _postsStore.Dispatch<PostDetailStore>(new EmployeePublishOptionUpdated(_postId, publishOption));
            });
        }
        
         public string SharedObservationSummary
        {
            get => _sharedObservationSummary;
            set
            {
                if (string.Equals(_sharedObservationSummary, value, StringComparison.Ordinal))
                {
                    return;
                }

                _sharedObservationSummary = value;
                OnPropertyChanged(nameof(SharedObservationSummary));
            }
        }
        private string _sharedObservationSummary;

        public EmployeePublishOption GetPublishOption()
        {
            return _publishOption;
        }

        public void DisposeOfSubscription()
        {
            _postSubscription?.Dispose();
        }

        /// <summary>
        /// Sends a single group-level event and leaves it to the store to resolve which employees
        /// are affected; the task is not awaited.
        /// </summary>
        public void ShareWithEmployeesInGroup(Guid groupId)
        {
            Task.Run(() =>
            {
                _postsStore.Dispatch<PostDetailStore>(new ShareWithEmployeesInGroup(_postId, groupId));
            });
        }

        public void UnShareWithEmployeesInGroup(Guid groupId)
        {
            Task.Run(() =>
            {
                _postsStore.Dispatch<PostDetailStore>(new UnShareWithEmployeesInGroup(_postId, groupId));
            });
        }

        public void ShareWithEmployeesInRole(OrganisationRole role)
        {
            // Matching is done here against the employee store: every employee whose Roles contain
            // the role gets its own ShareWithEmployee event. No event is sent when nobody matches.
            var employeeSummaries = _employeeStore.GetItems(x=>x.Roles.Contains(role));
            if (employeeSummaries.Any())
            {
                foreach (var employeeSummary in employeeSummaries)
                {
                     // Each loop pass captures its own employeeSummary, so every task dispatches
                     // for a different employee. The tasks are neither awaited nor ordered
                     // relative to each other.
                     Task.Run(() =>
                    {
                        _postsStore.Dispatch<PostDetailStore>(new ShareWithEmployee(_postId, employeeSummary.Id));
                    });
                }
            }
        }

        public void UnShareWithEmployeesInRole(OrganisationRole role)
        {
            // Mirrors ShareWithEmployeesInRole: it sends one UnShareWithEmployee event per
            // employee holding the role, each on its own un-awaited task.
            var employeeSummaries = _employeeStore.GetItems(x=>x.Roles.Contains(role));
            if (employeeSummaries.Any())
            {
                foreach (var employeeSummary in employeeSummaries)
                {
                    Task.Run(() =>
                    {
                        _postsStore.Dispatch<PostDetailStore>(new UnShareWithEmployee(_postId, employeeSummary.Id));
                    });
                }
            }
        }

        #endregion
    }
}
