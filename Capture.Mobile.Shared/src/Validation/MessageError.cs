/*
 * Holds message error codes as const strings, each prefixed "Message.". The keys cover message
 * creation, recipients, the sender's type and organisation, and failed listing calls.
 */
namespace Capture.Mobile.Shared.Validation
{
    public class MessageError
    {
        #region Message model validation
        public const string AlreadyCreated = "Message.AlreadyCreated";
        public const string NotCreated = "Message.NotCreated";
        public const string NotFound = "Message.NotFound";
        public const string PermissionDenied = "Message.PermissionDenied";
        public const string MemberNotFound = "Message.MemberNotFound";
        /// <summary>
        /// The key for a missing member is kept apart from EmployeeNotFound below.
        /// </summary>
        public const string NoRecipientsFound = "Message.NoRecipientsFound";
        public const string EmployeeNotFound = "Message.EmployeeNotFound";
        public const string OrganisationNotSpecified = "Message.OrganisationNotSpecified";
        public const string UnknownUserType = "Message.UnknownUserType";
        /// <summary>
        /// This key is separate from NoRecipientsFound: one names an empty recipient list as
        /// supplied, the other a search that found no recipients.
        /// </summary>
        public const string NoRecipientsSpecified = "Message.NoRecipientsSpecified";
        public const string ListMessagesFailed = "Message.ListMessagesFailed";
        public const string ListMessageDetailFailed = "Message.ListMessageDetailFailed";
        #endregion
    }
}
