/*
 * Builds the list of draft posts that can be linked to one post and turns the user's ticks into
 * link and unlink events. Init reads the post from the app's post store and collects the other
 * drafts that share at least one member key with it. It wraps each of those drafts as a selectable
 * item, pre-ticked when already linked. If nothing can be listed, it shows an alert and leaves the
 * page. A store subscription keeps the cached current post fresh, and the toggle command compares
 * each item against that cache's LinkedPostGuids before dispatching PostLinked or PostUnlinked.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Capture.Mobile.Common;
using Capture.Mobile.Resx;
using Capture.Mobile.State.Posts;
using Capture.Mobile.State.Posts.Events;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.ViewModels;
using Capture.Mobile.ViewModels.Extensions;
using WELVOTO.Mobile.Core.Extensions;
using WELVOTO.Mobile.Core.State;
using Xamarin.Forms;
using Xamvvm;

namespace Capture.Mobile.Views.CreateObservationViews
{
    public class LinkObservationPageModel : CaptureBasePageModel
    {
        private readonly Guid _postId;
        private ObservableCollection<SelectableItem<Post>> _selectablePosts;
        private PostDetailStore _postsStore;
        /// <summary>
        /// Starts as the view model built in Init and is replaced whenever the store emits this
        /// post, so the toggle command checks the latest LinkedPostGuids.
        /// </summary>
        private Post currentPost;
        private ICommand _togglePostCommand;

        public ObservableCollection<SelectableItem<Post>> SelectablePosts
        {
            get
            {
                return _selectablePosts;
            }
            private set
            {
                if (Equals(_selectablePosts, value))
                {
                    return;
                }

                _selectablePosts = value;
                // HasSelectablePosts is derived from this collection, so its change is raised too,
                // and bindings to the empty state refresh with the list.
                OnPropertyChanged(nameof(HasSelectablePosts));
                OnPropertyChanged(nameof(SelectablePosts));
            }
        }
        
        public bool HasSelectablePosts => SelectablePosts != null && SelectablePosts.Count > 0;
        public ICommand TogglePostCommand
        {
            get
            {
                return _togglePostCommand;
            }
            private set
            {
                if (Equals(_togglePostCommand, value))
                {
                    return;
                }

                _togglePostCommand = value;
                OnPropertyChanged(nameof(TogglePostCommand));
            }
        }


        public LinkObservationPageModel(Guid postId)
        {
            _postId = postId;
        }

        internal override async Task Init()
        {
            if (App.Current is App exisitngApp)
            {
                var state = App.State;
                if (state != null)
                {
                    _postsStore = state.Posts;

                    var currentPostTask = _postsStore.GetItem(_postId);
                    // A list is only built when the post exists and has at least one member, since
                    // linking candidates are found through shared member keys.
                    if (currentPostTask != null && currentPostTask.Members != null && currentPostTask.Members.Count > 0)
                    {
                        currentPost = await currentPostTask.PostDetailReadModelToPostViewModel();

                        var otherPosts = _postsStore.GetItems(p => p != null && p.WorkflowStatus == PostWorkflowStatus.Draft);

                        if (otherPosts != null && otherPosts.Count > 0)
                        {
                            var linkedPosts = new List<PostDetailWithUploadInfo>();

                            foreach (var member in currentPost.Members)
                            {
                                // For each member of the current post, this adds the drafts whose
                                // Members contain that member's Id, leaving out the current post
                                // and any draft already collected. For example, with members A and
                                // B, a draft holding both A and B is added while A is processed
                                // and skipped for B, so it appears once.
                                linkedPosts.AddRange(otherPosts.Where(p => p.Members != null && p.Members.ContainsKey(member.Id)).ToList().Where(post => post.Id != _postId && !linkedPosts.Any(p => p.Id == post.Id)));
                            }

                            var selectablePosts = new List<SelectableItem<Post>>();

                            // Newest drafts come first.
                            foreach (var post in linkedPosts.OrderByDescending(p => p.DateCreated))
                            {
                                var viewModel = await post.PostDetailReadModelToPostViewModel();
                                // Drafts already in LinkedPostGuids start ticked, so the list
                                // opens showing the existing links.
                                var isSelected = currentPost.LinkedPostGuids != null &&
                                                 currentPost.LinkedPostGuids.Contains(viewModel.Id);
                                selectablePosts.Add(new SelectableItem<Post>(viewModel, isSelected));
                            }

                            SelectablePosts =
                                new ObservableCollection<SelectableItem<Post>>(selectablePosts);
                        }
                    }
                }
            }

            // This also covers the cases where the state, the post or its members were missing and
            // nothing was built: the alert and the page pop are queued on the main thread.
            if (SelectablePosts == null || SelectablePosts.Count == 0)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert(AppResources.NoLinkedObservationsHeading,
                        AppResources.NoLinkedObservationsMessage, AppResources.OkButton);

                    await this.PopPageAsync(true);
                });
            }

            _postsStore.ObserveWhere(x => x.Id == _postId)
                .Subscribe(async post =>
                {
                    if (post != null)
                    {
                        currentPost = await post.PostDetailReadModelToPostViewModel();
                    }
                });
            
            // The command acts on the item's current IsSelected value. It dispatches a link only
            // if the post is not yet linked and an unlink only if it is, so a toggle that matches
            // the stored state sends no event. The dispatch runs on a thread-pool task that is
            // awaited.
            TogglePostCommand = new BaseCommand(async param =>
            {
                if (param is SelectableItem<Post> linkedPost)
                {
                    if (linkedPost.IsSelected)
                    {
                        if (currentPost.LinkedPostGuids == null || !currentPost.LinkedPostGuids.Contains(linkedPost.Item.Id))
                        {
                            await Task.Run(() =>
                            {
                                _postsStore.Dispatch<PostDetailStore>(new PostLinked(_postId, linkedPost.Item.Id));
                            });    
                        }
                    }
                    else if(!linkedPost.IsSelected)
                    {
                        if (currentPost.LinkedPostGuids != null && currentPost.LinkedPostGuids.Contains(linkedPost.Item.Id))
                        {
                            await Task.Run(() =>
                            {
                                _postsStore.Dispatch<PostDetailStore>(new PostUnlinked(_postId, linkedPost.Item.Id));
                            });    
                        }
                    }
                }
            });

            await base.Init();
        }
    }
}
