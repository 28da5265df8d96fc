/*
 * Holds photo book error codes as const strings, each prefixed "PhotoBook.". The keys cover
 * creation, permission, member selection, title checks, type and date range, available posts,
 * editing, item layout, previews and photo listing.
 */
namespace Capture.Mobile.Shared.Validation
{
    public class PhotoBookError
    {
        #region Model validation
        public const string AlreadyCreated = "PhotoBook.AlreadyCreated";
        public const string NotCreated = "PhotoBook.NotCreated";

        public const string PermissionDenied = "PhotoBook.PermissionDenied";

        public const string NoMemberAdded = "PhotoBook.NoMemberAdded";

        public const string FailedToGetPhotoBook = "PhotoBook.FailedToGetPhotoBook";

        public const string TitleIsBlank = "PhotoBook.TitleIsBlank";

        public const string TitleIsTooLong = "PhotoBook.TitleIsTooLong";

        public const string InvalidPhotoBookType = "PhotoBook.InvalidPhotoBookType";

        public const string DateRangeIsNotValid = "PhotoBook.DateRangeIsNotValid";

        public const string NoAvailablePosts = "PhotoBook.NoAvailablePosts";

        /// <summary>
        /// This key is used for a book that can no longer be edited, and is distinct from
        /// PermissionDenied.
        /// </summary>
        public const string CannotBeModified = "PhotoBook.CannotBeModified";

        /// <summary>
        /// InvalidItemPosition and LayoutNotAvailable cover placing items within pages.
        /// </summary>
        public const string InvalidItemPosition = "PhotoBook.InvalidItemPosition";

        public const string LayoutNotAvailable = "PhotoBook.LayoutNotAvailable";

        public const string PreviewNotFound = "PhotoBook.PreviewNotFound";

        /// <summary>
        /// Only this key and FailedToGetPhotoBook describe failed fetches rather than invalid
        /// input.
        /// </summary>
        public const string ErrorRetrievingPhotoList = "PhotoBook.ErrorRetrievingPhotoList";
        #endregion
    }
}
