/*
 * Holds post error codes as const strings, each prefixed "Post.". The keys fall into groups: the
 * post record, its comments, attached artifacts, shares with groups and employees, workflow and
 * post type, the poster's employment and organisation, permissions on posts and comments,
 * conversion and member content, listing failures, and public sharing. Most values are the prefix
 * plus the field name. The last two keys differ, so code that looks up the string must use the
 * value, not the name.
 */
namespace Capture.Mobile.Shared.Validation
{
    public class PostError
    {
        #region Model validation
        public const string AlreadyCreated = "Post.AlreadyCreated";
        public const string NotCreated = "Post.NotCreated";
        public const string NotFound = "Post.NotFound";
        /// <summary>
        /// The comment keys cover creation, an empty body, an empty user id and a user that cannot
        /// be found.
        /// </summary>
        public const string CommentAlreadyCreated = "Post.CommentAlreadyCreated";
        public const string CommentNotCreated = "Post.CommentNotCreated";
        public const string CommentBodyIsBlank = "Post.CommentBodyIsBlank";
        public const string CommentUserIdIsEmpty = "Post.CommentUserIdIsEmpty";
        public const string CommentUserNotFound = "Post.CommentUserNotFound";
        public const string AchievementNotFound = "Post.AchievementNotFound";
        /// <summary>
        /// The artifact keys cover an unknown file type, a missing post id, and an artifact that is
        /// already assigned or is not assigned.
        /// </summary>
        public const string ArtifactFileTypeUnknown = "Post.ArtifactFileTypeUnknown";
        public const string ArtifactPostIdRequired = "Post.ArtifactPostIdRequired";
        public const string ArtifactAlreadyAssigned = "Post.ArtifactAlreadyAssigned";
        public const string ArtifactNotAssigned = "Post.ArtifactNotAssigned";
        /// <summary>
        /// Group shares and employee shares each have an assigned and a not-assigned key.
        /// </summary>
        public const string GroupShareAlreadyAssigned = "Post.GroupShareAlreadyAssigned";
        public const string GroupShareNotAssigned = "Post.GroupShareNotAssigned";
        public const string EmployeeNotFound = "Post.EmployeeNotFound";
        public const string EmployeeShareAlreadyAssigned = "Post.EmployeeShareAlreadyAssigned";
        public const string EmployeeShareNotAssigned = "Post.EmployeeShareNotAssigned";
        public const string InvalidWorkflowStatus = "Post.InvalidWorkflowStatus";
        public const string InvalidPostType = "Post.InvalidPostType";
        public const string PostNotProxyPost = "Post.PostNotProxyPost";
        public const string UserNotAssignedToOrganisation = "Post.UserNotAssignedToOrganisation";
        public const string UserNotEmployee = "Post.UserNotEmployee";
        public const string FailedToGetUserException = "Post.FailedToGetUserException";
        public const string CommentNotFound = "Post.CommentNotFound";
        /// <summary>
        /// Each permission key names one action, so a denial tells which operation was refused.
        /// </summary>
        public const string PermissionDeniedToAddComment = "Post.PermissionDeniedToAddComment";
        public const string PermissionDeniedToUpdateComment = "Post.PermissionDeniedToUpdateComment";
        public const string PermissionDeniedToUpdatePost = "Post.PermissionDeniedToUpdatePost"; 
        public const string PermissionDeniedToUnlinkPosts = "Post.PermissionDeniedToUnlinkPosts";
        public const string PostAlreadyConverted = "Post.PostAlreadyConverted";
        public const string PostContainsNoMembers = "Post.PostContainsNoMembers";
        public const string ErrorRetrievingPostList = "Post.ErrorRetrievingPostList";
        /// <summary>
        /// The value ends in "ErrorInSharingPostPublicly", not in the field name.
        /// </summary>
        public const string SharedPublicly = "Post.ErrorInSharingPostPublicly";
        /// <summary>
        /// The value ends in "ErrorinUnSharingPostPublicly", with a lower-case "in", which exact
        /// string matching must reproduce.
        /// </summary>
        public const string UnSharedPublicly = "Post.ErrorinUnSharingPostPublicly";
        #endregion
    }
}
