/*
 * Holds report error codes as const strings, each prefixed "Report.". The keys cover report
 * creation, name length, target id, JSON generation, and report comments.
 */
namespace Capture.Mobile.Shared.Validation
{
    public class ReportError
    {
        #region Report model validation
        public const string AlreadyCreated = "Report.AlreadyCreated";
        public const string NotCreated = "Report.NotCreated";
        public const string NameIsTooLong = "Report.NameIsTooLong";
        public const string InvalidTargetId = "Report.InvalidTargetId";
        public const string GenerateProgressReportJsonFailed = "Report.GenerateProgressReportJsonFailed";
        /// <summary>
        /// The comment keys follow the same pattern as those in PostError, but with the "Report."
        /// prefix.
        /// </summary>
        public const string CommentAlreadyCreated = "Report.CommentAlreadyCreated";
        public const string CommentNotCreated = "Report.CommentNotCreated";
        public const string CommentTextRequired = "Report.CommentTextRequired";
        public const string PermissionDeniedToAddComment = "Report.PermissionDeniedToAddComment";
        public const string PermissionDeniedToUpdateComment = "Report.PermissionDeniedToUpdateComment";
        #endregion
    }
}
