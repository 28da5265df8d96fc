/*
 * Holds group error codes as const strings. Most values are "Group." followed by the field name.
 */
namespace Capture.Mobile.Shared.Validation
{
    public class GroupError
    {
        #region Model validation
        public const string AlreadyCreated = "Group.AlreadyCreated";
        public const string NotCreated = "Group.NotCreated";
        public const string NameIsBlank = "Group.NameIsBlank";
        public const string NameIsTooLong = "Group.NameIsTooLong";
        public const string NameAlreadyExists = "Group.NameAlreadyExists";
        public const string SummaryIsTooLong = "Group.SummaryIsTooLong";
        public const string NotesAreTooLong = "Group.NotesAreTooLong";
        public const string ReferenceAlreadyExists = "Group.ReferenceAlreadyExists";
        public const string PermissionDeniedToDeleteGroup = "Group.PermissionDeniedToDeleteGroup";
        /// <summary>
        /// This key and the next one use the plural "Groups." prefix. Any code that matches keys by
        /// prefix must allow for both spellings.
        /// </summary>
        public const string MemberOrganisationNotValid = "Groups.MemberOrganisationNotValid";
        public const string EmployeeOrganisationNotValid = "Groups.EmployeeOrganisationNotValid";
        #endregion
    }
}
