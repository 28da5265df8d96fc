/*
 * Keeps an in-memory, locally persisted set of post details in step with the server. Each change
 * arrives as an event passed to an On overload, which edits the cached post at once and then
 * queues a matching post service call as a background task tied to that post's earlier tasks.
 * Progress and completion reports from the REST task processor are turned into upload and
 * operation events and dispatched back into this store, so each post carries its running work.
 * Posts fetched from the server come in through PostAdded without being pushed back, and per-post
 * sync times limit how often one post is fetched again.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Reactive.Linq;
using Capture.Mobile.State.Posts.Events;
using WELVOTO.Mobile.Core.State;
using WELVOTO.Mobile.Core.Extensions;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.Shared.Enums;
using System.Collections.Concurrent;
using Plugin.Connectivity;
using WELVOTO.Mobile.Core;
using WELVOTO.Mobile.Core.Utils;
using Capture.Mobile.State.Notifications;
using Capture.Mobile.Services;
using WELVOTO.Mobile.Core.Sync;
using WELVOTO.Mobile.Core.Services;
using WELVOTO.Mobile.Core.Services.Models;
using Capture.Mobile.Shared.Transport;
using Capture.Mobile.State.Notifications.Events;
using Capture.Mobile.ViewModels.Extensions;

namespace Capture.Mobile.State.Posts
{
	/// <summary>
	/// Store of PostDetailWithUploadInfo items keyed by post id, reached only through the static
	/// Instance task because the constructor is private.
	/// </summary>
	public class PostDetailStore : StoreWithDependentTasks<PostDetailWithUploadInfo>
	{
		#region "Members"

		private readonly IPostService _postService;
		private readonly IArtifactService _artifactService;
		/// <summary>
		/// Default minimum age of a post's last sync before SyncronisePost fetches it again when
		/// not forced: 300 seconds.
		/// </summary>
		private readonly TimeSpan _postSyncIntervalDefault = TimeSpan.FromSeconds(300);
		/// <summary>
		/// Last successful sync time in UTC per post id, written by SynchroniseAll and
		/// SyncronisePost. A concurrent dictionary is used because those writes can come from
		/// different async continuations and Task.Run threads.
		/// </summary>
		private readonly ConcurrentDictionary<Guid, DateTime> _postSyncDates = new ConcurrentDictionary<Guid, DateTime>();

		#endregion

		#region "Constructor"

		/// <summary>
		/// Runs once, from the static initialiser of _instance, so its subscriptions are made a
		/// single time for the life of the process.
		/// </summary>
		private PostDetailStore()
        {
			_postService = new PostService();
			_artifactService = new ArtifactService();

			// Persists every post the store emits under its id as the storage key: live posts are
			// saved and posts marked NoLongerRequired are deleted, so local storage follows the
			// in-memory state. Null emissions are ignored.
			Observe().Subscribe(async p => 
			{
				if(p != null)
				{
					if(p.WorkflowStatus != PostWorkflowStatus.NoLongerRequired)
					{
						await LocalStorage.SaveByKeyAsync(p.Id.ToString(), p);
					}
					else
					{
						LocalStorage.DeleteForKey(p.Id.ToString());
					}
				}
			});

            // Each processor handler is removed before it is added, so a second run of this code
            // would still leave exactly one subscription per event and each report would be
            // dispatched only once.
            RestTaskProcessor.Instance.TaskCompletedEventHandler -= Instance_TaskCompletedEventHandler;
            RestTaskProcessor.Instance.TaskCompletedEventHandler += Instance_TaskCompletedEventHandler;

			RestTaskProcessor.Instance.TaskStartedEventHandler -= Instance_TaskStartedEventHandler;
			RestTaskProcessor.Instance.TaskStartedEventHandler += Instance_TaskStartedEventHandler;

			RestTaskProcessor.Instance.UploadStartedEventHandler -= Instance_UploadStartedEventHandler;
			RestTaskProcessor.Instance.UploadStartedEventHandler += Instance_UploadStartedEventHandler;

            RestTaskProcessor.Instance.UploadProgressUpdatedEventHandler -= Instance_UploadProgressUpdatedEventHandler;
            RestTaskProcessor.Instance.UploadProgressUpdatedEventHandler += Instance_UploadProgressUpdatedEventHandler;

            RestTaskProcessor.Instance.UploadFaultedEventHandler -= Instance_UploadFaultedEventHandler;
            RestTaskProcessor.Instance.UploadFaultedEventHandler += Instance_UploadFaultedEventHandler;

            RestTaskProcessor.Instance.UploadAlreadyExistsEventHandler -= Instance_UploadAlreadyExistsEventHandler;
            RestTaskProcessor.Instance.UploadAlreadyExistsEventHandler += Instance_UploadAlreadyExistsEventHandler;

            // Sends the event's full type name to analytics when the event asks for it. PostAdded
            // is reported only when PushToServer is true, so posts merged in from a server sync
            // are not counted as user actions.
            StateChangedEvent += (sender, e) => 
            {
                if(e.SendDataToAmplitude)
                {
                    if (e is PostAdded postAdded)
                    {
                        if (postAdded.PushToServer)
                            Utils.SendDataToAmplitude(e.GetType().FullName);
                    }
                    else
                        Utils.SendDataToAmplitude(e.GetType().FullName);
                }
            };
        }

        /// <summary>
        /// Eagerly created single instance; Instance hands it to GetInitialisedInstance and returns
        /// the awaited result as a task.
        /// </summary>
        private static readonly PostDetailStore _instance = new PostDetailStore();

        public static Task<PostDetailStore> Instance => GetInitialisedInstance(_instance);

        #endregion "Constructor"

        #region "Event Handlers"

        /// <summary>
        /// Handles an upload the server reports as already existing. When the upload reference
        /// parses as a Guid and the artifact service returns an artifact for it, the matching
        /// processor task is looked up and marked faulted with the reason
        /// "Artifact.AlreadyCreated", using the task's operating system id rather than the
        /// processor's task id. If the reference is empty or not a Guid, or the artifact or task is
        /// not found, nothing happens.
        /// </summary>
        private void Instance_UploadAlreadyExistsEventHandler(object sender, UploadSummary e)
        {
            // The lookups run on the thread pool, so the processor's event call returns at once
            // without waiting for the network.
            Task.Run(async () =>
            {
                var uploadReference = e.UploadReference;
                if (!string.IsNullOrEmpty(uploadReference) && Guid.TryParse(uploadReference, out var mediaId))
                {
                    // Check that this file is available.
                    var media = await _artifactService.GetArtifact(mediaId);
                    if (media is object)
                    {
                        // It is, so end the upload task.
                        var task = await RestTaskProcessor.Instance.GetTask(e.TaskId);
                        if (task is object)
                        {
                            var operationId = task.OperatingSystemTaskId;
                            RestTaskProcessor.Instance.UploadFaulted(operationId, "Artifact.AlreadyCreated");
                        }
                    }
                }
            });
        }

        /// <summary>
        /// A faulted upload becomes an UploadFailed event for the post in ItemId; like the other
        /// handlers here, the dispatch runs through Task.Run so the processor is not blocked.
        /// </summary>
        private void Instance_UploadFaultedEventHandler(object sender, UploadSummary e)
        {
            Task.Run(() => Dispatch<PostDetailStore>(new UploadFailed(e.ItemId, e.TaskId)));
        }

        private void Instance_UploadProgressUpdatedEventHandler(object sender, UploadSummary e)
        {
            // Carries the upload reference and the current progress value through to
            // UploadProgressed, which writes the progress onto the post's upload entry.
            Task.Run(() => Dispatch<PostDetailStore>(new UploadProgressed(e.ItemId, e.TaskId, e.UploadReference, e.Progress)));
        }

        private void Instance_UploadStartedEventHandler(object sender, UploadSummary e)
        {
            Task.Run(() => Dispatch<PostDetailStore>(new UploadStarted(e.ItemId, e.TaskId, e.UploadReference)));
        }

        /// <summary>
        /// Tasks with no ItemId belong to no post and are skipped. Otherwise the task id is passed
        /// twice, as a Guid and as its string form, into PendingOperationStarted.
        /// </summary>
        private void Instance_TaskStartedEventHandler(object sender, RestTaskInfo e)
        {
            if(e.ItemId != null)
				Task.Run(() => Dispatch<PostDetailStore>(new PendingOperationStarted(e.ItemId.Value, e.Id, e.Id.ToString())));
		}

		/// <summary>
		/// Completion is matched by the same task id used when the operation was started, so
		/// AddOperation and CompleteOperation refer to one entry.
		/// </summary>
		private void Instance_TaskCompletedEventHandler(object sender, RestTaskInfo e)
        {
            if(e.ItemId != null)
				Task.Run(() => Dispatch<PostDetailStore>(new PendingOperationCompleted(e.ItemId.Value, e.Id)));
		}
		#endregion

		#region "Event Actions"

		/// <summary>
		/// Adds or merges a post. An unknown post is added unless it is NoLongerRequired, and a
		/// server create task is queued only when PushToServer is true. A known post is removed
		/// when the incoming copy is NoLongerRequired, replaced outright when it has no uploads, no
		/// operations and no pending REST tasks, and otherwise merged so local edits and running
		/// work are kept. Any exception thrown along the way is caught and ignored.
		/// </summary>
		public async Task On(PostAdded ev)
        {
            // A null event or a null Post ends the call before any state is read or changed.
            if (ev?.Post is null) return;

            try
            {
                var postId = ev.Id;

                var lookup = GetItem(postId);

                if (lookup is null)
                {
                    // no current record so add it if not a delete state
                    if(ev.Post.WorkflowStatus != PostWorkflowStatus.NoLongerRequired)
                    {
                        AddItem(ev.Post);

                        if(ev.PushToServer)
                            await AddCreateTask(ev.Id, async () => await _postService.CreatePost(postId));
                    }
                }
                else
                {
                    // remove if in delete state
                    if(ev.Post.WorkflowStatus == PostWorkflowStatus.NoLongerRequired)
                    {
                        RemoveItem(lookup);
                    }
                    else
                    {
                        // Replace outright if no upload or operation is in progress.
                        if ((lookup.Uploads is null || lookup.Uploads.Count == 0) &&
                            (lookup.Operations is null || lookup.Operations.Count == 0) && 
                            !await HasPendingRestTasks(postId))
                        {
                            AddOrReplaceItem(ev.Post);
                            return;
                        }

                        // Don't overwrite workflow status if already set
                        if (lookup.WorkflowStatus != PostWorkflowStatus.Unknown && ev.Post.WorkflowStatus == PostWorkflowStatus.Unknown)
                        {
                            ev.Post.WorkflowStatus = lookup.WorkflowStatus;
                        }

                        // Title, NextSteps and Notes follow one rule: a null incoming value falls
                        // back to the cached value, while any non-null value, including an empty
                        // string, replaces it.
                        if(ev.Post.Title == null)
                        {
                            ev.Post.Title = lookup.Title;
                        }

                        if(ev.Post.NextSteps == null)
                        {
                            ev.Post.NextSteps = lookup.NextSteps;
                        }

                        if(ev.Post.Notes == null)
                        {
                            ev.Post.Notes = lookup.Notes;
                        }

                        // Merge Artifacts 
                        if(ev.Post.Artifacts is null)
                        {
                            ev.Post.Artifacts = lookup.Artifacts ?? new List<ArtifactSummary>();
                        }
                        else if (lookup.Artifacts is object)
                        {
                            foreach(var artifact in lookup.Artifacts)
                            {
                                if(!ev.Post.Artifacts.Any(a => a.Id == artifact.Id))
                                {
                                    ev.Post.Artifacts.Add(artifact);
                                }
                            }
                        }
                        
                        // Merge Achievements
                        if(ev.Post.Achievements is null)
                        {
                            ev.Post.Achievements = lookup.Achievements ?? new List<AchievementSummary>();
                        }
                        else if (lookup.Achievements is object)
                        {
                            foreach(var achievement in lookup.Achievements)
                            {
                                if(!ev.Post.Achievements.Any(a => a.Id == achievement.Id))
                                {
                                    ev.Post.Achievements.Add(achievement);
                                }
                            }
                        }

                        // Merge Comments (no update)
                        if(ev.Post.Comments is null)
                        {
                            ev.Post.Comments = lookup.Comments ?? new List<Comment>();
                        }
                        else if(lookup.Comments is object)
                        {
                            foreach(var comment in lookup.Comments)
                            {
                                if(!ev.Post.Comments.Any(c => c.Id == comment.Id))
                                {
                                    ev.Post.Comments.Add(comment);
                                }
                            }
                        }

                        // Likes are user ids and are merged by value: cached {u1, u2} with
                        // incoming {u2, u3} gives {u2, u3, u1}.
                        if (ev.Post.UserLikes is null)
                        {
                            ev.Post.UserLikes = lookup.UserLikes ?? new List<Guid>();
                        }
                        else if (lookup.UserLikes is object)
                        {
                            foreach (var userLike in lookup.UserLikes)
                            {
                                if (!ev.Post.UserLikes.Contains(userLike))
                                {
                                    ev.Post.UserLikes.Add(userLike);
                                }
                            }
                        }

                        // Check if Uploaded
                        // if Artifacts.Url hosted then clear pendingartifacts  if count matches to ensure no dupes
                        if (ev.Post.Artifacts is object && lookup.Uploads is object && lookup.Uploads.Count == ev.Post.Artifacts.Count)
                        {
                            if (ev.Post.Artifacts.All(artifact => artifact.Url.StartsWith("http")))
                            {
                                lookup.Uploads = new System.Collections.ObjectModel.ObservableCollection<PostDetailWithUploadInfo.UploadStatus>();
                            }
                        }

                        // Merge Background Tasks.
                        ev.Post.Uploads = lookup.Uploads;
                        ev.Post.Operations = lookup.Operations;

                        AddOrReplaceItem(ev.Post);
                    }
                }
            }
            catch(Exception)
            {}
        }

        /// <summary>
        /// Removes the post locally first and then queues the server removal, so the post leaves
        /// the UI even while offline. An unknown id does nothing at all, including no server call.
        /// </summary>
        public async Task On(PostRemoved ev)
        {
            var postId = ev.Id;

            var post = GetItem(postId);

            if (post is object)
            {
                RemovePostFromStateAndStorage(post);

                // The post service receives the ids of tasks this one depends on; the same pattern
                // is used by every update handler below.
                await AddUpdateTaskWithDependencies(postId, async dependentTaskIds => 
                    await _postService.RemovePost(postId, dependentTaskIds));
                
                // do the same for notification store
                var notifStore = await NotificationStore.Instance;
                notifStore.GetItems(n => n.PostId == postId).ForEach(n => notifStore.Dispatch(new NotificationRemoved(n.Id)));
            }
        }

        /// <summary>
        /// Each simple update handler below edits the cached post in place and then queues one
        /// matching server call; a post missing from the store makes the whole call a no-op.
        /// </summary>
        public async Task On(TitleUpdated ev)
        {
            var post = GetItem(ev.Id);

            if(post != null)
            {
                post.Title = ev.Title;

                await AddUpdateTaskWithDependencies(ev.Id, async dependentTaskIds => 
                    await _postService.UpdateTitle(ev.Id, ev.Title, dependentTaskIds));                
            }
        }

        public async Task On(NotesUpdated ev)
        {
            var post = GetItem(ev.Id);
            if(post != null)
            {
                post.Notes = ev.Notes;

                await AddUpdateTaskWithDependencies(ev.Id, async dependentTaskIds => 
                    await _postService.UpdateNotes(ev.Id, ev.Notes, dependentTaskIds));              
            }
        }

        public async Task On(NextStepsUpdated ev)
        {
            var post = GetItem(ev.Id);
            if(post != null)
            {
                post.NextSteps = ev.NextSteps;

                await AddUpdateTaskWithDependencies(ev.Id, async dependentTaskIds => 
                    await _postService.UpdateNextSteps(ev.Id, ev.NextSteps, dependentTaskIds)); 
            }
        }

        public async Task On(DateRecordedUpdated ev)
        {
            var post = GetItem(ev.Id);
            if(post != null)
            {
                post.DateRecorded = ev.Date;

                await AddUpdateTaskWithDependencies(ev.Id, async dependentTaskIds => 
                    await _postService.UpdateDateRecorded(ev.Id, ev.Date, dependentTaskIds)); 
            }
        }

        /// <summary>
        /// Adds or replaces an artifact and queues its upload. Any earlier entry with the same id
        /// is removed first, so dispatching the same artifact twice leaves one entry.
        /// </summary>
        public async Task On(ArtifactAdded ev)
        {
			var post = GetItem(ev.Id);
			if (post != null)
			{
				if (post.Artifacts is null)
				{
					post.Artifacts = new List<ArtifactSummary>();
				}

				// remove any existing items with this ID to ensure no dupes
				post.Artifacts.RemoveAll(a => a.Id == ev.Artifact.Id);

				post.Artifacts.Add(ev.Artifact);

                // Check if video - if so then get thumbnail for upload
                if(ev.Artifact.FileType == FileType.Video && ev.Artifact.ReducedImages.Any(i => i.ImageType == ReducedImageType.Thumbnail))
                {
                    var videoThumbnailLocation = ev.Artifact.ReducedImages.First(i => i.ImageType == ReducedImageType.Thumbnail).Url;

                    await AddUpdateTaskWithDependencies(ev.Id, async dependentTaskIds => 
                        await _postService.UploadVideoArtifact(ev.Id, ev.Artifact.Id, videoThumbnailLocation, ev.Artifact.Url, dependentTaskIds));
                }
                else
                {
					await AddUpdateTaskWithDependencies(ev.Id, async dependentTaskIds => 
						await _postService.UploadArtifact(ev.Id, ev.Artifact.Id, ev.Artifact.Url, ev.Artifact.FileType, dependentTaskIds));
				}
            }
        }

        /// <summary>
        /// Only an artifact that is actually present is removed and reported to the server; an
        /// unknown artifact id changes nothing and queues no task.
        /// </summary>
        public async Task On(ArtifactRemoved ev)
        {
			var post = GetItem(ev.Id);

			if (post != null)
			{
				if (post.Artifacts is null)
				{
					post.Artifacts = new List<ArtifactSummary>();
				}

                if(post.Artifacts.Select(x => x.Id).Contains(ev.ArtifactId))
                {
                    // trim the artifacts list
					var artifact = post.Artifacts.FirstOrDefault(x => x.Id == ev.ArtifactId);
                    if(artifact is object)
                    {
						post.Artifacts.Remove(artifact);

						// The removed artifact object is captured, so its id and file type are
						// still at hand when the queued call runs after the list has changed.
						await AddUpdateTaskWithDependencies(ev.Id, async dependentTaskIds =>
							await _postService.RemoveArtifact(ev.Id, artifact.Id, artifact.FileType, dependentTaskIds));
                    }
				}
			}
        }

        /// <summary>
        /// A null event or achievement returns early. The achievement is appended without a check
        /// on TargetId; the server call sends the target and the attainment level id.
        /// </summary>
        public async Task On(AchievementAdded ev)
        { 
            if(ev?.Achievement is null)
            {
                return;
            }

            var post = GetItem(ev.Id);

            if(post != null)
            {
                if(post.Achievements is null)
                {
                    post.Achievements = new List<AchievementSummary>();
                }

                post.Achievements.Add(ev.Achievement);

                await AddUpdateTaskWithDependencies(ev.Id, async dependentTaskIds =>
                    await _postService.AddAchievement(ev.Id,
                                                      ev.Achievement.TargetId, 
                                                      ev.Achievement.Level.AttainmentLevelId, 
                                                      dependentTaskIds));
            }
        }

        public async Task On(AchievementRemoved ev)
        {
            var post = GetItem(ev.Id);

            if (post != null)
            {
                if (post.Achievements is object)
                {
                    // Removes every cached achievement with the given target, and the server
                    // removal is queued even when none were cached.
                    post.Achievements.RemoveAll(a => a.TargetId == ev.TargetId);
                }

                await AddUpdateTaskWithDependencies(ev.Id, async dependentTaskIds =>
                    await _postService.RemoveAchievementsForTarget(ev.Id, ev.TargetId, dependentTaskIds));
            }
        }

        public async Task On(MemberAdded ev)
        {
            var post = GetItem(ev.Id);

            if(post != null)
            {
                if(post.Members is null)
                {
                    post.Members = new Dictionary<Guid, string>();
                }

                // The member is added under their id with their full name only when absent, and
                // any exception from Add is ignored. The server call is queued in both cases.
                if(!post.Members.ContainsKey(ev.Member.Id))
                {
                    try
                    {
						post.Members.Add(ev.Member.Id, ev.Member.FullName);
					}
                    catch
                    {}
                }

                await AddUpdateTaskWithDependencies(ev.Id, async dependentTaskIds =>
                    await _postService.AddMember(ev.Id, ev.Member.Id, dependentTaskIds));
            }
        }

        public async Task On(MemberRemoved ev)
        {
            var post = GetItem(ev.Id);

            if (post != null)
            {
				// A null member map is replaced by an empty one before the lookup, so the later
				// edits always have a map to work on.
				if (post.Members is null)
				{
					post.Members = new Dictionary<Guid, string>();
				}

				if (post.Members.ContainsKey(ev.MemberId))
				{
					post.Members.Remove(ev.MemberId);
				}

                await AddUpdateTaskWithDependencies(ev.Id, async dependentTaskIds =>
                    await _postService.RemoveMember(ev.Id, ev.MemberId, dependentTaskIds));
			}
        }

        public async Task On(WorkflowStatusUpdated ev)
        {
            var post = GetItem(ev.Id);

            if(post != null)
            {
                post.WorkflowStatus = ev.WorkflowStatus;

                await AddUpdateTaskWithDependencies(ev.Id, async dependentTaskIds => 
                    await _postService.UpdateWorkflowStatus(ev.Id, ev.WorkflowStatus, dependentTaskIds));                  
            }
        }

        /// <summary>
        /// Besides recording who converted the post, the local publish option is set to
        /// AllEmployees; the server receives only the convert call.
        /// </summary>
        public async Task On(ConvertedToEmployeePost ev)
        {
            var post = GetItem(ev.Id);

            if(post != null)
            {
                post.ConvertedToEmployeePostByUserId = ev.EmployeeUserId;
                post.EmployeePublishOption = EmployeePublishOption.AllEmployees;

                await AddUpdateTaskWithDependencies(ev.Id, async dependentTaskIds => 
                    await _postService.ConvertToEmployeePost(ev.Id, ev.EmployeeUserId, dependentTaskIds));  
            }
        }

        public async Task On(PostLinked ev)
        {
            var post = GetItem(ev.Id);

            if(post != null)
            {
                if(post.LinkedObservations is null)
                {
                    post.LinkedObservations = new List<Guid>();
                }

                post.LinkedObservations.Add(ev.LinkedPostId);

                await AddUpdateTaskWithDependencies(ev.Id, async dependentTaskIds => 
                    await _postService.LinkPost(ev.Id, ev.LinkedPostId, dependentTaskIds));
            }
        }

        public async Task On(PostUnlinked ev)
        {
            var post = GetItem(ev.Id);

            if (post != null)
            {
                if (post.LinkedObservations is null)
                {
                    post.LinkedObservations = new List<Guid>();
                }

                if (post.LinkedObservations.Contains(ev.LinkedPostId))
                {
                    post.LinkedObservations.Remove(ev.LinkedPostId);
                }

                await AddUpdateTaskWithDependencies(ev.Id, async dependentTaskIds =>
                    await _postService.UnLinkPost(ev.Id, ev.LinkedPostId, dependentTaskIds));
            }
        }

        public async Task On(CommentAdded ev)
        {
            var post = GetItem(ev.Id);

            if(post != null)
            {
                if(post.Comments is null)
                {
                    post.Comments = new List<Comment>();
                }

                var newComment = ev.Comment;
                newComment.DateCreated = DateTime.UtcNow;

                post.Comments.Add(newComment);

                await AddUpdateTaskWithDependencies(ev.Id, async dependentTaskIds =>
                    await _postService.AddComment(ev.Id, newComment, dependentTaskIds));
            }
        }

        public async Task On(CommentUpdated ev)
        {
            var post = GetItem(ev.Id);

            if (post != null)
            {
                if (post.Comments is null)
                {
                    post.Comments = new List<Comment>();
                }

                var existingComment = post.Comments.FirstOrDefault(x => x.Id == ev.Comment.Id);
                if (existingComment is object)
                {
                    existingComment.Body = ev.Comment.Body;
                    existingComment.DateUpdated = DateTime.UtcNow;

                    await AddUpdateTaskWithDependencies(ev.Id, async dependentTaskIds =>
                        await _postService.UpdateComment(ev.Id, existingComment, dependentTaskIds));
                }
            }
        }

        public async Task On(CommentRemoved ev)
        {
            var post = GetItem(ev.Id);

            if (post != null)
            {
                var existingComment = post.Comments.FirstOrDefault(x => x.Id == ev.CommentId);
                if (existingComment != null)
                {
                    post.Comments.Remove(existingComment);

                    await AddUpdateTaskWithDependencies(ev.Id, async dependentTaskIds =>
                        await _postService.RemoveComment(ev.Id, existingComment, dependentTaskIds));
                }
            }
        }

        public async Task On(EmployeePublishOptionUpdated ev)
        {
            var post = GetItem(ev.Id);

            if (post != null)
            {
                post.EmployeePublishOption = ev.PublishOption;

                // The local option is always stored, but a server task is queued only for
                // AllEmployees; any other option changes local state alone.
                if(ev.PublishOption == EmployeePublishOption.AllEmployees)
                {
                    await AddUpdateTaskWithDependencies(ev.Id, async dependentTaskIds =>
                        await _postService.ShareWithAllEmployees(ev.Id, dependentTaskIds));
                }
            }
        }

        public async Task On(PostShareWithProxiesUpdated ev)
        {
            var post = GetItem(ev.Id);

            if (post != null)
            {
                // The proxy option list is replaced with a single value, AllProxies or NoProxies,
                // in line with the share or unshare call that is queued.
                if(ev.ShareWithProxies)
                {
                    post.ProxyPublishOptions = new List<ProxyPublishOption> { ProxyPublishOption.AllProxies };

                    await AddUpdateTaskWithDependencies(ev.Id, async dependentTaskIds =>
                        await _postService.ShareWithProxies(ev.Id, dependentTaskIds));
                }
                else
                {
                    post.ProxyPublishOptions = new List<ProxyPublishOption> { ProxyPublishOption.NoProxies };

                    await AddUpdateTaskWithDependencies(ev.Id, async dependentTaskIds =>
                        await _postService.UnShareWithProxies(ev.Id, dependentTaskIds));
                }
            }
        }

        public async Task On(ShareWithEmployee ev)
        {
            var post = GetItem(ev.Id);

            if (post != null)
            {
                if(post.EmployeesToShareWith is null)
                {
                    post.EmployeesToShareWith = new List<Guid>();
                }
                
                post.EmployeesToShareWith.Add(ev.EmployeeId);

                await AddUpdateTaskWithDependencies(ev.Id, async dependentTaskIds =>
                    await _postService.ShareWithEmployee(ev.Id, ev.EmployeeId, dependentTaskIds));
            }
        }

		public async Task On(UnShareWithEmployee ev)
		{
			var post = GetItem(ev.Id);

			if (post != null)
			{
				if (post.EmployeesToShareWith is null)
				{
					post.EmployeesToShareWith = new List<Guid>();
				}

                if(post.EmployeesToShareWith.Contains(ev.EmployeeId))
                {
					post.EmployeesToShareWith.Remove(ev.EmployeeId);
				}

				await AddUpdateTaskWithDependencies(ev.Id, async dependentTaskIds =>
					await _postService.UnshareWithEmployee(ev.Id, ev.EmployeeId, dependentTaskIds));
			}
		}

		public async Task On(ShareWithEmployeesInGroup ev)
		{
			var post = GetItem(ev.Id);

			if (post != null)
			{
				if (post.EmployeeGroupsToShareWith is null)
				{
					post.EmployeeGroupsToShareWith = new List<Guid>();
				}

				// A group is added only once locally, while the share call is queued every time
				// the event arrives.
				if(!post.EmployeeGroupsToShareWith.Contains(ev.GroupId))
                {
					post.EmployeeGroupsToShareWith.Add(ev.GroupId);
				}

				await AddUpdateTaskWithDependencies(ev.Id, async dependentTaskIds =>
					await _postService.ShareWithGroupEmployees(ev.Id, ev.GroupId, dependentTaskIds));
			}
		}

		public async Task On(UnShareWithEmployeesInGroup ev)
		{
			var post = GetItem(ev.Id);

			if (post != null)
			{
				if (post.EmployeeGroupsToShareWith != null && post.EmployeeGroupsToShareWith.Contains(ev.GroupId))
				{
					post.EmployeeGroupsToShareWith.Remove(ev.GroupId);
				}

				await AddUpdateTaskWithDependencies(ev.Id, async dependentTaskIds =>
					await _postService.UnShareWithGroupEmployees(ev.Id, ev.GroupId, dependentTaskIds));
			}
		}

        /// <summary>
        /// Toggles the logged-in user's like: if their id is in the list it is removed and
        /// RemoveUserLike is queued, otherwise it is added and AddUserLike is queued. Two
        /// dispatches in a row therefore end where they began.
        /// </summary>
        public async Task On(UpdateUserLikes ev)
        {
            var post = GetItem(ev.Id);

            if (post != null)
            {
                if (post.UserLikes is null)
                {
                    post.UserLikes = new List<Guid>();
                }

                var userId = CaptureSettings.Instance.LoggedInUser.UserId;
                if (post.UserLikes.Contains(userId))
                {
                    post.UserLikes.Remove(userId);

                    await AddUpdateTaskWithDependencies(ev.Id, async dependentTaskIds =>
                        await _postService.RemoveUserLike(ev.Id, dependentTaskIds));
                }
                else
                {
                    post.UserLikes.Add(userId);

                    await AddUpdateTaskWithDependencies(ev.Id, async dependentTaskIds =>
                        await _postService.AddUserLike(ev.Id, dependentTaskIds));
                }
            }
        }

        /// <summary>
        /// The upload and operation handlers below only update the tracking entries on the cached
        /// post. The null-conditional call ignores events for posts not in the store, and no server
        /// task is queued.
        /// </summary>
        public void On(UploadStarted ev)
        {
            GetItem(ev.Id)?
                .AddUpload(ev.TaskId);
        }

        public void On(UploadFailed ev)
        {
            // A failed upload is recorded by setting that task's upload progress back to 0.
            GetItem(ev.Id)?
                .UpdateUpload(ev.TaskId, 0);
        }

        public void On(UploadProgressed ev)
        {
            GetItem(ev.Id)?
                .UpdateUpload(ev.TaskId, ev.Progress);
        }

        public void On(PendingOperationStarted ev)
        {
            GetItem(ev.Id)?
                .AddOperation(ev.TaskId);
        }

        public void On(PendingOperationCompleted ev)
        {
            GetItem(ev.Id)?
                .CompleteOperation(ev.TaskId);
        }
        #endregion

        #region "Syncronisation"

        /// <summary>
        /// Reloads the store from the first page of up to 10 posts, newest modification first. The
        /// fetch comes before ClearState, so an exception from the fetch leaves the current state
        /// in place; a null or empty result, however, leaves the store empty. NoLongerRequired
        /// posts are left out, and each loaded post gets a fresh sync time so SyncronisePost will
        /// not fetch it again within the interval.
        /// </summary>
        public override async Task SynchroniseAll()
        {
			var posts = await _postService.ListPaginatedPosts(null, PostSortField.DateModified, sortDirectionDescending: true, pageSize: 10);

            await ClearState();

            if(posts?.Posts is object && posts.Posts.Count > 0)
            {
                var postDetails =
                    posts.Posts
                    .Where(p => p is object && p.WorkflowStatus != PostWorkflowStatus.NoLongerRequired)
                    .Select(p => p.ToUploadInfo())
                    .ToList();

                await SetState(postDetails);

                postDetails.ForEach(p => UpdatePostSyncDate(p.Id));
            }
        }

        /// <summary>
        /// Fetches one post and merges it in through PostAdded with PushToServer false, returning
        /// true only when a post was fetched and dispatched. A forced call or a post never synced
        /// always qualifies. Otherwise, with the default 300 seconds, a post last synced 240
        /// seconds ago is skipped and one synced 301 seconds ago is fetched. Without a connection
        /// no fetch is made and the result is false.
        /// </summary>
        public async Task<bool> SyncronisePost(Guid postId, bool force, TimeSpan? syncInterval = null)
        {
            var shouldSync = false;
            if (force)
            {
                shouldSync = true;
            }
            else
            {                
                if (_postSyncDates.TryGetValue(postId, out var lastSyncDate))
                {
                    if(syncInterval == null)
                    {
                        syncInterval = _postSyncIntervalDefault;
                    }

                    // The comparison is strict, so an age exactly equal to the interval does not
                    // yet trigger a sync.
                    shouldSync = (DateTime.UtcNow - lastSyncDate) > syncInterval;
                }
                else
                {
                        shouldSync = true;
                }
            }
            
            if (shouldSync && CrossConnectivity.Current.IsConnected)
            {
                var post = await _postService.GetPost(postId);
                if (post is object)
                {
					var postBackgroundInfo = post.ToUploadInfo();

					// The merge goes through Dispatch so it follows the same PostAdded path as any
					// other event, and the sync time is recorded only after the dispatch has been
					// awaited.
					await Task.Run(() => Dispatch<PostDetailStore>(new PostAdded(postBackgroundInfo, false)));
                    UpdatePostSyncDate(postId);
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region "Private Methods"

        /// <summary>
        /// Stores the current UTC time for the post, overwriting any earlier value.
        /// </summary>
        private void UpdatePostSyncDate(Guid postId)
        {
            var dateTime = DateTime.UtcNow;

            _postSyncDates.AddOrUpdate(postId, dateTime, (i, d) => dateTime);
        }

        /// <summary>
        /// Removes the post from memory and deletes its storage entry under its id, the same key
        /// the constructor's subscription saves to; a null post is ignored.
        /// </summary>
        private void RemovePostFromStateAndStorage(PostDetailWithUploadInfo post)
        {
			if (post is object)
			{
				RemoveItem(post);
				LocalStorage.DeleteForKey(post.Id.ToString());
			}
		}

		/// <summary>
		/// True when the processor holds any task for this post that is not completed and has a
		/// TryCount below MAXIMUM_TRY_COUNT; a task whose count has reached the limit is not
		/// counted, so it does not hold back a plain replace in On(PostAdded).
		/// </summary>
		private async Task<bool> HasPendingRestTasks(Guid postId)
		{
			return await RestTaskProcessor.Instance.AnyTasks(t =>
				t.ItemId == postId &&
				!t.Completed &&
				t.TryCount < RestTaskProcessor.MAXIMUM_TRY_COUNT);
		}

		#endregion
	}
}
