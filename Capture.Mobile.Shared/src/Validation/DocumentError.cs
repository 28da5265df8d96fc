/*
 * Holds document error codes as const strings. Each value is "Document." followed by the field
 * name.
 */
namespace Capture.Mobile.Shared.Validation
{
    public class DocumentError
    {
        #region Document model validation
        public const string AlreadyCreated = "Document.AlreadyCreated";
        public const string NotCreated = "Document.NotCreated";
        public const string NotFound = "Document.NotFound";
        public const string TitleRequired = "Document.TitleRequired";
        public const string TitleTooLong = "Document.TitleTooLong";
        public const string DateNotValid = "Document.DateNotValid";
        public const string VisibilityNotValid = "Document.VisibilityNotValid";
        /// <summary>
        /// This key's field name keeps "Is" and so does its value, while the start and end date
        /// keys below do not.
        /// </summary>
        public const string DateRangeIsNotValid = "Document.DateRangeIsNotValid";
        public const string StartDateNotValid = "Document.StartDateNotValid";
        public const string EndDateNotValid = "Document.EndDateNotValid";
        #endregion
    }
}
