/*
 * Client-side post operations for the mobile app. The three read methods call the API directly
 * through a DefaultHttpClient. Every write method passes a URL template, HTTP verb, post id and
 * caller-supplied dependent task ids to the inherited AddRestTask, and returns the Guid it yields.
 * ClearLocalFiles deletes local media whose artifact already has an http URL and no pending
 * upload. RecoverLostArtifacts adds back to the post store any owned local photo or video the
 * store no longer shows. Both routines read post state from the app's PostDetailStore and pending
 * work from RestTaskProcessor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Capture.Mobile.Common;
using Capture.Mobile.State.Posts;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.ViewModels;
using WELVOTO.Mobile.Core.DependencyServices;
using WELVOTO.Mobile.Core.Extensions;
using WELVOTO.Mobile.Core.Services.Models;
using WELVOTO.Mobile.Core.State;
using WELVOTO.Mobile.Core.Utils;
using Plugin.DeviceInfo;
using Xamarin.Forms;
using WELVOTO.Mobile.Core.Services;
using ArtifactSummary = Capture.Mobile.Shared.ReadModels.ArtifactSummary;

namespace Capture.Mobile.Services
{
    public class PostService : BaseService, IPostService
    {
        private PostDetailStore _postsStore;
        /// <summary>
        /// Resolved lazily because App.State may not exist when the service is built. While
        /// App.State or its Posts is null, the result stays null and the lookup is retried on the
        /// next access. The first non-null store is cached for the service's lifetime.
        /// </summary>
        private PostDetailStore PostsStore => _postsStore ?? (_postsStore = App.State?.Posts);

        private readonly IImageHelper _imageHelper;
        public PostService()
        {
            // Resolved once per service instance. ClearLocalFiles checks this for null before
            // touching the file system, so a missing helper makes that method do nothing.
            _imageHelper = DependencyService.Get<IImageHelper>();
        }

        /// <summary>
        /// Fetches a single post by id, using the long timeout. The id fills the {0} placeholder of
        /// the route.
        /// </summary>
        public async Task<PostDetail> GetPost(Guid postId)
        {
			// Starts as null so that a failed request returns null to the caller.
			PostDetail post = null;
            using (var client = new DefaultHttpClient())
            {
                try
                {
					var url = TypedAppConfig.Current.BaseApiUrl + "post/{0}";
					// Only InvalidOperationException is swallowed, giving a null result. Any other
					// exception from the client propagates to the caller.
					post = await client.GetAsync<PostDetail>(url, HttpMethod.Get, HttpClientExtensions.LongTimeout, postId.ToString());
                }
                catch (InvalidOperationException)
                {
                }
            }
            return post;
        }

        /// <summary>
        /// Pages posts with a keyset cursor: lastPostId is the last post of the previous page, and
        /// null asks for the first page. Sort field, direction and page size go in as query-string
        /// values.
        /// </summary>
        public async Task<PaginatedPostsDetail> ListPaginatedPosts(Guid? lastPostId, PostSortField sortField = PostSortField.CreatedDate, bool sortDirectionDescending = true, int pageSize = 10)
        {
            // Pre-set to an empty object, so a swallowed InvalidOperationException yields an empty
            // page rather than null. Callers of this method never see null from that path.
            PaginatedPostsDetail response = new PaginatedPostsDetail();
            using (var client = new DefaultHttpClient())
            {
                try
                {
                    var url = TypedAppConfig.Current.BaseApiUrl + "organisation/listpagedposts/?lastPostId={0}&sortField={1}&sortDirectionDescending={2}&pageSize={3}";
                    // A null lastPostId formats as an empty string through Nullable.ToString,
                    // giving "lastPostId=&...". The enum is sent as its integer value via
                    // Convert.ToInt32. The bool formats as "True" or "False". With the defaults,
                    // the query ends "sortDirectionDescending=True&pageSize=10".
                    response = await client.GetAsync<PaginatedPostsDetail>(url, HttpMethod.Get, HttpClientExtensions.LongTimeout, lastPostId.ToString(), Convert.ToInt32(sortField).ToString(), sortDirectionDescending.ToString(), pageSize.ToString());
                }
                catch (InvalidOperationException)
                {
                }
            }
            return response;
        }

		/// <summary>
		/// Lists publish options for a post. This is the only read that swallows every exception
		/// and returns null on any failure.
		/// </summary>
		public async Task<List<PublishOptions>> GetPublishOptions(Guid postId)
        {
			List<PublishOptions> response = null;
            using (var client = new DefaultHttpClient())
            {
                try
                {
					var url = TypedAppConfig.Current.BaseApiUrl + "post/{0}/publish/options";
					// Unlike the other two reads, no timeout argument is passed here, so whatever
					// default the client extension applies is used.
					response = await client.GetAsync<List<PublishOptions>>(url, HttpMethod.Get, postId.ToString());
                }
                catch (InvalidOperationException)
                {
                }
                catch (Exception)
                {
                }
            }
            return response;
        }

        /// <summary>
        /// Registers creation of a post whose id is chosen on the device. The body and dependency
        /// list are both null, so this task waits on nothing. "Post.AlreadyCreated" is handed to
        /// AddRestTask together with the post id as the URL parameter.
        /// </summary>
        public async Task<Guid> CreatePost(Guid postId)
        {
            object post = null;
            List<Guid> dependentTaskIds = null;
            return await AddRestTask<object>("post/{0}", HttpMethod.Post, postId, post, null, dependentTaskIds, new[] { "Post.AlreadyCreated" }, postId.ToString());
        }

        public async Task<Guid> RemovePost(Guid postId, List<Guid> dependentTaskIds)
        {
            // Deletes the post. The supplied dependent task ids are forwarded so the delete can be
            // ordered after earlier queued writes.
            return await AddRestTask("post/{0}", HttpMethod.Delete, postId, dependentTaskIds, urlParameters: postId.ToString());
        }

        public async Task<Guid> UpdateTitle(Guid postId, string title, List<Guid> dependentTaskIds)
        {
            // Title, notes and next steps each send their raw string as the body of a PUT to their
            // own sub-route of the post.
            return await AddRestTask<string>("post/{0}/title", HttpMethod.Put, postId, title, dependentTaskIds, urlParameters: postId.ToString());
        }

        public async Task<Guid> UpdateNotes(Guid postId, string notes, List<Guid> dependentTaskIds)
        {
            return await AddRestTask<string>("post/{0}/notes", HttpMethod.Put, postId, notes, dependentTaskIds, urlParameters: postId.ToString());
        }

        public async Task<Guid> UpdateNextSteps(Guid postId, string nextSteps, List<Guid> dependentTaskIds)
        {
            return await AddRestTask<string>("post/{0}/nextSteps", HttpMethod.Put, postId, nextSteps, dependentTaskIds, urlParameters: postId.ToString());
        }

        public async Task<Guid> UpdateDateRecorded(Guid postId, DateTime dateRecorded, List<Guid> dependentTaskIds)
        {
            // Formatted with the round-trip "o" specifier, so the text keeps fractional seconds
            // and the DateTimeKind offset information. The value then goes out as a string body
            // rather than a DateTime.
            var item = dateRecorded.ToString("o");
            return await AddRestTask<string>("post/{0}/dateRecorded", HttpMethod.Put, postId, item, dependentTaskIds, urlParameters: postId.ToString());
        }

        public async Task<Guid> UpdateWorkflowStatus(Guid postId, PostWorkflowStatus postWorkflowStatus, List<Guid> dependentTaskIds)
        {
            // The status travels in the URL as its integer value, with no body. Two placeholders
            // are filled in order: post id, then status number.
            return await AddRestTask("post/{0}/workflowstatus/{1}", HttpMethod.Put, postId, dependentTaskIds, urlParameters: new[] { postId.ToString(), Convert.ToInt32(postWorkflowStatus).ToString() });
        }

        /// <summary>
        /// The file route comes from GetArtifactUrl using artifactType. For any FileType outside
        /// its four cases that route is null. The single image path is passed as the file location
        /// list.
        /// </summary>
        public async Task<Guid> UploadArtifact(Guid postId, Guid artifactId, string imageLocation, FileType artifactType, List<Guid> dependentTaskIds)
        {
            var url = GetArtifactUrl(artifactType);
            object item = null;
            var locations = new List<string>() { imageLocation };
            // Error codes handed to AddRestTask with upload tasks. The upload variants are the
            // only writes besides CreatePost that supply such codes.
            var exceptions = new[] { "Post.ArtifactAlreadyAssigned", "Artifact.AlreadyCreated" };
            return await AddRestTask<object>(url, HttpMethod.Post, postId, item, locations, dependentTaskIds, exceptions, urlParameters: new[] { postId.ToString(), artifactId.ToString() });
        }

        public async Task<Guid> UploadVideoArtifact(Guid postId, Guid artifactId, string snapShotImageLocation, string videoLocation, List<Guid> dependentTaskIds)
        {
            var url = GetArtifactUrl(FileType.Video);
            object item = null;
            // The order matters to whatever consumes the list: the video file comes first, the
            // snapshot image second.
            var locations = new List<string>() { videoLocation, snapShotImageLocation };
            var exceptions = new[] { "Post.ArtifactAlreadyAssigned", "Artifact.AlreadyCreated" };
            return await AddRestTask<object>(url, HttpMethod.Post, postId, item, locations, dependentTaskIds, exceptions, urlParameters: new[] { postId.ToString(), artifactId.ToString() });
        }

        public async Task<Guid> RemoveArtifact(Guid postId, Guid artifactId, FileType artifactType, List<Guid> dependentTaskIds)
        {
            var url = GetArtifactUrl(artifactType);
            // Uses the same type-specific artifact route as the upload, with DELETE and no body.
            return await AddRestTask(url, HttpMethod.Delete, postId, dependentTaskIds, urlParameters: new[] { postId.ToString(), artifactId.ToString() });
        }

        public async Task<Guid> AddMember(Guid postId, Guid memberId, List<Guid> dependentTaskIds)
        {
            return await AddRestTask("post/{0}/members/{1}", HttpMethod.Post, postId, dependentTaskIds, urlParameters: new[] { postId.ToString(), memberId.ToString() });
        }

        public async Task<Guid> RemoveMember(Guid postId, Guid memberId, List<Guid> dependentTaskIds)
        {
            return await AddRestTask("post/{0}/members/{1}", HttpMethod.Delete, postId, dependentTaskIds, urlParameters: new[] { postId.ToString(), memberId.ToString() });
        }

        public async Task<Guid> ConvertToEmployeePost(Guid postId, Guid employeeUserId, List<Guid> dependentTaskIds)
        {
            // A PUT with no body. The target employee is identified only through the URL segment
            // after employeeUserId.
            return await AddRestTask("post/{0}/employeeUserId/{1}/ConvertToEmployeePost", HttpMethod.Put, postId, dependentTaskIds, urlParameters: new[] { postId.ToString(), employeeUserId.ToString() });
        }

        public async Task<Guid> LinkPost(Guid postId, Guid postToLink, List<Guid> dependentTaskIds)
        {
            // Linking and unlinking share one route and differ only by verb: POST adds the link,
            // DELETE removes it.
            return await AddRestTask("post/{0}/LinkPost/{1}", HttpMethod.Post, postId, dependentTaskIds, urlParameters: new[] { postId.ToString(), postToLink.ToString() });
        }

        public async Task<Guid> UnLinkPost(Guid postId, Guid postToLink, List<Guid> dependentTaskIds)
        {
            return await AddRestTask("post/{0}/LinkPost/{1}", HttpMethod.Delete, postId, dependentTaskIds, urlParameters: new[] { postId.ToString(), postToLink.ToString() });
        }

        public async Task<Guid> AddComment(Guid postId, Comment comment, List<Guid> dependentTaskIds)
        {
            // The comment object is the body and its own Id fills the second URL segment. The
            // comment must therefore carry its Id before this is called. Reading comment.Id on a
            // null comment throws before anything is queued.
            return await AddRestTask("post/{0}/comment/{1}", HttpMethod.Post, postId, comment, dependentTaskIds, urlParameters: new[] { postId.ToString(), comment.Id.ToString() });
        }

        public async Task<Guid> UpdateComment(Guid postId, Comment comment, List<Guid> dependentTaskIds)
        {
            return await AddRestTask("post/{0}/comment/{1}", HttpMethod.Put, postId, comment, dependentTaskIds, urlParameters: new[] { postId.ToString(), comment.Id.ToString() });
        }

        public async Task<Guid> RemoveComment(Guid postId, Comment comment, List<Guid> dependentTaskIds)
        {
            // Only the comment's Id is used here; no body is sent with the DELETE.
            return await AddRestTask("post/{0}/comment/{1}", HttpMethod.Delete, postId, dependentTaskIds, urlParameters: new[] { postId.ToString(), comment.Id.ToString() });
        }

        public async Task<Guid> AddAchievement(Guid postId, Guid targetId, Guid attainmentId, List<Guid> dependentTaskIds)
        {
            // Three placeholders are filled in order: post id, target id, then attainment id.
            return await AddRestTask("post/{0}/achievement/{1}/{2}", HttpMethod.Post, postId, dependentTaskIds, urlParameters: new[] { postId.ToString(), targetId.ToString(), attainmentId.ToString() });
        }

        public async Task<Guid> RemoveAchievementsForTarget(Guid postId, Guid targetId, List<Guid> dependentTaskIds)
        {
            // Removes achievements by target alone, so every attainment recorded against that
            // target on the post goes through this single call.
            return await AddRestTask("post/{0}/achievements/target/{1}", HttpMethod.Delete, postId, dependentTaskIds, urlParameters: new[] { postId.ToString(), targetId.ToString() });
        }

        public async Task<Guid> ShareWithEmployee(Guid postId, Guid employeeId, List<Guid> dependentTaskIds)
        {
            // Sharing with one employee, with a group, or with all employees uses sub-routes of
            // sharewithemployees. Adding is POST and removing is DELETE, except for proxies, which
            // add with PUT.
            return await AddRestTask("post/{0}/sharewithemployees/employees/{1}", HttpMethod.Post, postId, dependentTaskIds, urlParameters: new[] { postId.ToString(), employeeId.ToString() });
        }

        public async Task<Guid> UnshareWithEmployee(Guid postId, Guid employeeId, List<Guid> dependentTaskIds)
        {
            return await AddRestTask("post/{0}/sharewithemployees/employees/{1}", HttpMethod.Delete, postId, dependentTaskIds, urlParameters: new[] { postId.ToString(), employeeId.ToString() });
        }

        public async Task<Guid> ShareWithGroupEmployees(Guid postId, Guid groupId, List<Guid> dependentTaskIds)
        {
            return await AddRestTask("post/{0}/sharewithemployees/groups/{1}", HttpMethod.Post, postId, dependentTaskIds, urlParameters: new[] { postId.ToString(), groupId.ToString() });
        }

        public async Task<Guid> UnShareWithGroupEmployees(Guid postId, Guid groupId, List<Guid> dependentTaskIds)
        {
            return await AddRestTask("post/{0}/sharewithemployees/groups/{1}", HttpMethod.Delete, postId, dependentTaskIds, urlParameters: new[] { postId.ToString(), groupId.ToString() });
        }

        public async Task<Guid> ShareWithAllEmployees(Guid postId, List<Guid> dependentTaskIds)
        {
            return await AddRestTask("post/{0}/sharewithemployees/allemployees", HttpMethod.Post, postId, dependentTaskIds, urlParameters: postId.ToString());
        }

        public async Task<Guid> ShareWithProxies(Guid postId, List<Guid> dependentTaskIds)
        {
            return await AddRestTask("post/{0}/sharewithproxies", HttpMethod.Put, postId, dependentTaskIds, urlParameters: postId.ToString());
        }

        public async Task<Guid> UnShareWithProxies(Guid postId, List<Guid> dependentTaskIds)
        {
            return await AddRestTask("post/{0}/sharewithproxies", HttpMethod.Delete, postId, dependentTaskIds, urlParameters: postId.ToString());
        }

        public async Task<Guid> AddUserLike(Guid postId, List<Guid> dependentTaskIds)
        {
            // Likes use the user routes rather than post routes. The second segment is
            // ItemType.Post's integer value, so the server can tell which kind of item the id
            // names.
            var typeStr = Convert.ToInt32(ItemType.Post).ToString();
            return await AddRestTask("user/AddUserLike/{0}/{1}", HttpMethod.Put, postId, dependentTaskIds, urlParameters: new[] { postId.ToString(), typeStr });
        }

        public async Task<Guid> RemoveUserLike(Guid postId, List<Guid> dependentTaskIds)
        {
            var typeStr = Convert.ToInt32(ItemType.Post).ToString();
            // Both like and unlike are PUT requests; only the path segment AddUserLike or
            // RemoveUserLike differs.
            return await AddRestTask("user/RemoveUserLike/{0}/{1}", HttpMethod.Put, postId, dependentTaskIds, urlParameters: new[] { postId.ToString(), typeStr });
        }

        /// <summary>
        /// Maps a file type to its artifact route with {0} for the post id and {1} for the artifact
        /// id. Any type not listed leaves the result null.
        /// </summary>
        private static string GetArtifactUrl(FileType artifactType)
        {
            string url = null;
            switch (artifactType)
            {
                case FileType.Video:
                    url = "post/{0}/videoartifact/{1}";
                    break;
                case FileType.Audio:
                    url = "post/{0}/audioartifact/{1}";
                    break;
                case FileType.Image:
                    url = "post/{0}/imageartifact/{1}";
                    break;
                case FileType.Document:
                    url = "post/{0}/documentartifact/{1}";
                    break;
            }
            return url;
        }

        /// <summary>
        /// Scans three roots in turn: the images base directory, local photos and local videos.
        /// Every immediate subdirectory is handed to CheckPostStatusAndDelete one at a time. Any
        /// exception ends the whole scan silently, so directories after the failing one are left
        /// untouched.
        /// </summary>
        public async Task ClearLocalFiles()
        {
            try
            {
                if (_imageHelper != null)
                {
                    var dir = _imageHelper.GetImagesBaseDirectory();

                    // Nothing is deleted without a post store, because CheckPostStatusAndDelete
                    // needs each post's artifact list to decide what is safe to remove.
                    if (PostsStore != null)
                    {
                        string[] subDirectories;
                        subDirectories = _imageHelper.GetAllSubDirectories(dir);
                        foreach (var subDirectory in subDirectories)
                        {
                            //temp directory is a specific directory that the app uses
                            await CheckPostStatusAndDelete(subDirectory, dir);
                        }

                        var localPhotosDir = _imageHelper.LocalPhotosDir();
                        subDirectories = _imageHelper.GetAllSubDirectories(localPhotosDir);

                        foreach (var subDirectory in subDirectories)
                        {
                            //temp directory is a specific directory that the app uses
                            await CheckPostStatusAndDelete(subDirectory, localPhotosDir);
                        }

                        var localVideosDir = _imageHelper.LocalVideosDir();
                        subDirectories = _imageHelper.GetAllSubDirectories(localVideosDir);

                        foreach (var subDirectory in subDirectories)
                        {
                            //temp directory is a specific directory that the app uses
                            await CheckPostStatusAndDelete(subDirectory, localVideosDir);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Deletes local copies of a post's artifacts once the server already holds them. A file is
        /// removed only when all of these hold: its folder name is a post Guid found in the store;
        /// its file name is an artifact Guid of that post; no pending upload task lists the path;
        /// and the artifact's Url contains "http".
        /// </summary>
        private async Task CheckPostStatusAndDelete(string directory, string baseDirectory)
        {
            var excludedPathNames = new List<string> { "temp", "Secret" };

            // Takes the folder name by cutting the base path plus one separator character. For
            // example, base "/data/img" with directory "/data/img/abc" yields "abc". This relies
            // on directory starting with baseDirectory.
            var postIdToCheck = directory.Substring(baseDirectory.Length + 1);

            // Skips the app's own "temp" and "Secret" folders and hidden dot-folders before any
            // Guid parsing is attempted.
            if (excludedPathNames.Contains(postIdToCheck) || postIdToCheck.StartsWith(".")) return;

            if (Guid.TryParse(postIdToCheck, out var postId))
            {
                var postDetail = PostsStore?.GetItem(postId);
                if (postDetail != null && postDetail.Artifacts != null && postDetail.Artifacts.Count > 0)
                {
                    var files = _imageHelper.GetFiles(directory);
                    if (files != null && files.Count > 0)
                    {
                        // Pending uploads are fetched once per post folder and reused for every
                        // file in it, so a file referenced by an unfinished upload is never
                        // deleted.
                        var pendingUploadTasks = await RestTaskProcessor.Instance.GetTasks(t => t.IsUpload && !t.Completed);

                        foreach (var file in files)
                        {
                            var artifactIdToCheck = Path.GetFileNameWithoutExtension(file);
                            if (Guid.TryParse(artifactIdToCheck, out var artifactId))
                            {
                                var isUploadingFIle = pendingUploadTasks.Any(t => t.FilePaths != null && t.FilePaths.Contains(file));
                                if (!isUploadingFIle)
                                {
                                    var artifact = postDetail.Artifacts.Find(x => x != null && x.Id == artifactId);
                                    // The artifact must have a non-empty Url that differs from the
                                    // bare file name stem. Only a Url containing "http" leads to
                                    // deletion, meaning the file already exists remotely.
                                    if (artifact != null && !String.IsNullOrEmpty(artifact.Url) && !string.Equals(artifactIdToCheck, artifact.Url))
                                    {
                                        if (artifact.Url.Contains("http"))
                                        {
                                            await _imageHelper.DeleteFile(file);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves its own image helper instead of using the field, and passes it down explicitly.
        /// It does nothing unless both the application and its state exist. Photos are processed
        /// before videos.
        /// </summary>
        public async Task RecoverLostArtifacts()
        {
            IImageHelper _imageHelper = DependencyService.Get<IImageHelper>();
            if (App.Current != null)
            {
                var state = App.State;
                if (state != null)
                {
                    var postsStore = state.Posts;
                    await RecoverPhotos(_imageHelper, postsStore);
                    await RecoverVideos(_imageHelper, postsStore);
                }
            }
        }

        private async Task RecoverPhotos(IImageHelper _imageHelper, PostDetailStore postsStore)
        {
            var paths = _imageHelper.ListLocalPhotos();
            await CreateArtifacts(_imageHelper, postsStore, paths, FileType.Image);
        }

        private async Task RecoverVideos(IImageHelper _imageHelper, PostDetailStore postsStore)
        {
            var paths = _imageHelper.ListLocalVideos();
            await CreateArtifacts(_imageHelper, postsStore, paths, FileType.Video);
        }

        /// <summary>
        /// For each local file of the given type, the post id is read from the parent folder and
        /// the artifact id from the file name. The file is rebuilt as an artifact in the store only
        /// when the user owns the post, the store has no usable copy, and no upload task with
        /// retries left still covers the path.
        /// </summary>
        private async Task CreateArtifacts(IImageHelper _imageHelper, PostDetailStore postsStore, List<string> paths, FileType fileType)
        {
            // Any type other than Image is treated as video and matched by ".mp4".
            var extension = fileType == FileType.Image ? ".jpg" : ".mp4";
            // Loads all tasks, completed or not, once for the whole batch. Later checks on retry
            // counts and upload tasks use this snapshot.
            var restTasks = await RestTaskProcessor.Instance.GetTasks();
            // Lower-casing makes the match case-insensitive, so "X.JPG" is picked up as an image.
            foreach (var path in paths.Where(path => path.ToLower().EndsWith(extension)))
            {
                var pathParts = path.Split(new[] { '/' });
                // Paths are split on '/' only. For ".../<post>/<artifact>.jpg" the second-to-last
                // part is the post id. A path with no '/' has one part, gives index -1, and is
                // skipped.
                var postIdIndex = pathParts.Length - 2;
                if (postIdIndex < 0) continue;

                var isPostId = Guid.TryParse(pathParts[postIdIndex], out var postId);
                // The artifact id is the text before the first '.', so "a.b.jpg" is parsed as "a"
                // and fails if that is not a Guid.
                var isArtifactId = Guid.TryParse(pathParts[pathParts.Length - 1].Split(new[] { '.' })
                                                                                              .FirstOrDefault(), out var artifactId);
                if (!isPostId || !isArtifactId) continue;

                var postDetail = postsStore.GetItem(postId);
                //(Verify if the user that is trying to recover the artifact is the post owner)
                if (postDetail == null || postDetail.CreatedByUserId != DeviceSettings.Instance.UserId) continue;

                // A null Artifacts list is treated as having no matching artifact.
                var artifactSummary = postDetail.Artifacts?.FirstOrDefault(artifact => artifact.Id == artifactId);
                // Skips artifacts the store already has with a remote http URL, or with a local
                // path that still exists on disk.
                if (artifactSummary != null && (artifactSummary.Url.StartsWith("http") || _imageHelper.CheckFileExists(artifactSummary.Url)))
                    continue;

                var restTask = restTasks.FirstOrDefault(t => t.FilePaths != null && t.FilePaths.Contains(path));
                // A task that references this file and has fewer attempts than MAXIMUM_TRY_COUNT
                // is left to keep retrying. Only files with no task, or whose task has used up its
                // tries, are re-added.
                if (restTask != null && restTask.TryCount < RestTaskProcessor.MAXIMUM_TRY_COUNT) continue;

                var localArtifact = new Artifact { Id = artifactId, LocalPath = path, FileType = fileType };
                if (fileType == FileType.Video)
                {
                    // Android gets the thumbnail through the synchronous call; other platforms
                    // await the async variant. Both ask for the small size.
                    if (CrossDeviceInfo.Current.Platform == Plugin.DeviceInfo.Abstractions.Platform.Android)
                    {
                        localArtifact.ThumbnailLocalPath = _imageHelper.GetVideoThumbnail(path, WELVOTO.Mobile.Core.Enums.ImageSize.Small);
                    }
                    else
                    {
                        var thumbnail = await _imageHelper.GetVideoThumbnailAsync(path, WELVOTO.Mobile.Core.Enums.ImageSize.Small);
                        localArtifact.ThumbnailLocalPath = thumbnail;
                    }
                }
                else
                {
                    // An image serves as its own thumbnail.
                    localArtifact.ThumbnailLocalPath = path;
                }

                // Selects upload tasks whose ItemId is this post, completed or not.
                var postUploadTasks = restTasks.Where(t => t.ItemId != null && t.ItemId == postId && t.IsUpload).ToList();
                // operationId is not read inside the lambda. The inner loop therefore runs once
                // per entry in Operations: with 2 operations and 3 upload tasks, 6 background runs
                // are started, and each task is marked complete and at 100 percent twice.
                postDetail.Operations.ForEach(operationId =>
                                              postUploadTasks.ForEach(task =>
                {
                    // Dispatches run on background threads and are not awaited, so they may happen
                    // after, or interleaved with, the ArtifactAdded event below.
                    Task.Run(() =>
                    {
                        postsStore.Dispatch(new Capture.Mobile.State.Posts.Events.PendingOperationCompleted(postId, task.Id));
                        postsStore.Dispatch(new Capture.Mobile.State.Posts.Events.UploadProgressed(postId, task.Id, task.OperatingSystemTaskId, 100));
                    });
                }));

                // Called for each recovered file in order. Each call starts its own background
                // dispatch, so store updates are not awaited before the next file is examined.
                AddArtifact(postId, localArtifact, postsStore);
            }
        }

        /// <summary>
        /// Builds the store summary from the local artifact: the local file path is used as the Url
        /// and the thumbnail as a single SmallPortrait reduced image. It then raises ArtifactAdded
        /// for the post.
        /// </summary>
        private void AddArtifact(Guid postId, Artifact artifact, PostDetailStore postsStore)
        {
            var artifactSummary = new ArtifactSummary
            {
                Id = artifact.Id,
                FileType = artifact.FileType,
                Url = artifact.LocalPath,
                ReducedImages = new List<ReducedImageSummary>()
                {
                    new ReducedImageSummary() { Url = artifact.ThumbnailLocalPath, ImageType = ReducedImageType.SmallPortrait }
                }
            };

            // Fire-and-forget: the method returns before the event is dispatched, and any
            // exception from Dispatch stays inside the unobserved task.
            Task.Run(() =>
            {
                postsStore.Dispatch(new Capture.Mobile.State.Posts.Events.ArtifactAdded(postId, artifactSummary));
            });

        }
    }
}
