/*
 * Declares the asynchronous post operations: reading one post, paged listing, publish options, and
 * creating and editing posts with their text, dates, status, artifacts, members, links, comments,
 * achievements, sharing and likes. Apart from the reads and CreatePost, each per-post method takes
 * a dependentTaskIds list last and returns a Guid of the same type as that list's entries. Two
 * housekeeping calls act on locally held files.
 */
using Capture.Mobile.Services.LocalModels;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Capture.Mobile.Services
{
	public interface IPostService
	{
		Task<PostDetail> GetPost(Guid postId);
		/// <summary>
		/// Paging is keyed by the last post id seen rather than by a page number, and lastPostId is
		/// nullable.
		/// </summary>
		Task<PaginatedPostsDetail> ListPaginatedPosts(Guid? lastPostId, PostSortField sortField, bool sortDirectionDescending, int pageSize);
		Task<List<PublishOptions>> GetPublishOptions(Guid postId);
		/// <summary>
		/// The new post's id is supplied by the caller, and no dependency list is taken.
		/// </summary>
		Task<Guid> CreatePost(Guid postId);
		Task<Guid> RemovePost(Guid postId, List<Guid> dependentTaskIds);
        Task<Guid> UpdateTitle(Guid postId, string title, List<Guid> dependentTaskIds);
        Task<Guid> UpdateNotes(Guid postId, string notes, List<Guid> dependentTaskIds);
        Task<Guid> UpdateNextSteps(Guid postId, string nextSteps, List<Guid> dependentTaskIds);
        Task<Guid> UpdateDateRecorded(Guid postId, DateTime dateRecorded, List<Guid> dependentTaskIds);
		Task<Guid> UpdateWorkflowStatus(Guid postId, PostWorkflowStatus postWorkflowStatus, List<Guid> dependentTaskIds);
        /// <summary>
        /// A general upload takes one file location plus a FileType, while a video upload takes a
        /// snapshot image path and a video path.
        /// </summary>
        Task<Guid> UploadArtifact(Guid postId, Guid artifactId, string imageLocation, FileType artifactType, List<Guid> dependentTaskIds);
		Task<Guid> UploadVideoArtifact(Guid postId, Guid artifactId, string snapShotImageLocation, string videoLocation, List<Guid> dependentTaskIds);
		Task<Guid> RemoveArtifact(Guid postId, Guid artifactId, FileType artifactType, List<Guid> dependentTaskIds);

		Task<Guid> AddMember(Guid postId, Guid memberId, List<Guid> dependentTaskIds);
		Task<Guid> RemoveMember(Guid postId, Guid memberId, List<Guid> dependentTaskIds);
		Task<Guid> ConvertToEmployeePost(Guid postId, Guid employeeUserId, List<Guid> dependentTaskIds);
		Task<Guid> LinkPost(Guid postId, Guid postToLink, List<Guid> dependentTaskIds);
		Task<Guid> UnLinkPost(Guid postId, Guid postToLink, List<Guid> dependentTaskIds);

		Task<Guid> AddComment(Guid postId, Shared.ReadModels.Comment comment, List<Guid> dependentTaskIds);
		Task<Guid> UpdateComment(Guid postId, Shared.ReadModels.Comment comment, List<Guid> dependentTaskIds);
		Task<Guid> RemoveComment(Guid postId, Shared.ReadModels.Comment comment, List<Guid> dependentTaskIds);


		/// <summary>
		/// An achievement pairs a target with an attainment, but removal clears every achievement
		/// for a target.
		/// </summary>
		Task<Guid> AddAchievement(Guid postId, Guid targetId, Guid attainmentId, List<Guid> dependentTaskIds);
		Task<Guid> RemoveAchievementsForTarget(Guid postId, Guid targetId, List<Guid> dependentTaskIds);
		Task<Guid> ShareWithEmployee(Guid postId, Guid employeeId, List<Guid> dependentTaskIds);
		Task<Guid> UnshareWithEmployee(Guid postId, Guid employeeId, List<Guid> dependentTaskIds);
		Task<Guid> ShareWithGroupEmployees(Guid postId, Guid groupId, List<Guid> dependentTaskIds);
		Task<Guid> UnShareWithGroupEmployees(Guid postId, Guid groupId, List<Guid> dependentTaskIds);
		Task<Guid> ShareWithAllEmployees(Guid postId, List<Guid> dependentTaskIds);

        Task<Guid> ShareWithProxies(Guid postId, List<Guid> dependentTaskIds);
        Task<Guid> UnShareWithProxies(Guid postId, List<Guid> dependentTaskIds);

		Task<Guid> AddUserLike(Guid postId, List<Guid> dependentTaskIds);
		Task<Guid> RemoveUserLike(Guid postId, List<Guid> dependentTaskIds);

        /// <summary>
        /// These two return no value and take no post id or dependencies.
        /// </summary>
        Task RecoverLostArtifacts();
        Task ClearLocalFiles();

	}
}
