/*
 * Holds SMS error codes for an organisation as const strings, each prefixed "OrganisationSms.".
 * The keys cover creation, recipients, permission, and an empty or too-long message.
 */
namespace Capture.Mobile.Shared.Validation
{
    public class OrganisationSmsError
    {
        public const string AlreadyCreated = "OrganisationSms.AlreadyCreated";

        public const string NotCreated = "OrganisationSms.NotCreated";

        public const string MemersAreEmpty = "OrganisationSms.MemersAreEmpty";

        public const string PermissionDenied = "OrganisationSms.PermissionDenied";

        public const string MessageIsEmpty = "OrganisationSms.MessageIsEmpty";

        /// <summary>
        /// Kept apart from MessageIsEmpty so length and absence are reported differently.
        /// </summary>
        public const string MessageIsTooLong = "OrganisationSms.MessageIsTooLong";

    }
}
