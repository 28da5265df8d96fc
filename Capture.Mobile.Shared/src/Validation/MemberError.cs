/*
 * Holds member error codes as const strings, each prefixed "Member.". The keys cover record
 * creation and lookup, date checks, name and text length limits, reference uniqueness, links
 * between members, and the deleted or archived state. A value is fixed text that any comparison
 * must match exactly.
 */
namespace Capture.Mobile.Shared.Validation
{
    public class MemberError
    {
        #region model validation errors
        public const string AlreadyCreated = "Member.AlreadyCreated";
        public const string NotCreated = "Member.NotCreated";
        public const string NotFound = "Member.NotFound";
        public const string LinkRequestMissing = "Member.LinkRequestMissing";
        /// <summary>
        /// The key's value ends in "JoinedBeforeBirth", not in the field name, so code that matches
        /// on the string must use that text.
        /// </summary>
        public const string JoinedBeforeDoB = "Member.JoinedBeforeBirth";
        public const string DateOfBirthNotValid = "Member.DateOfBirthNotValid";
        public const string DateJoinedNotValid = "Member.DateJoinedNotValid";
        public const string DateLeftNotValid = "Member.DateLeftNotValid";
        public const string ForenameIsBlank = "Member.ForenameIsBlank";
        public const string ForenameIsTooLong = "Member.ForenameIsTooLong";
        public const string SurnameIsBlank = "Member.SurnameIsBlank";
        public const string SurnameIsTooLong = "Member.SurnameIsTooLong";
        public const string ReferenceIsTooLong = "Member.ReferenceIsTooLong";
        /// <summary>
        /// This key is distinct from ReferenceIsTooLong, so a caller can tell a duplicate reference
        /// from a reference that is too long.
        /// </summary>
        public const string ReferenceAlreadyExists = "Member.ReferenceAlreadyExists";
        public const string OtherInformationIsTooLong = "Member.OtherInformationIsTooLong";
        public const string SpecialRequirementsAreTooLong = "Member.SpecialRequirementsAreTooLong";
        public const string DetailsAlreadyExist = "Member.DetailsAlreadyExist";
        public const string ProfileImageNotSet = "Member.ProfileImageNotSet";
        /// <summary>
        /// The four connection keys separate four cases: not connected, already connected, linking
        /// one member to another member, and linking a member to itself.
        /// </summary>
        public const string MemberNotConnected = "Member.MemberNotConnected";
        public const string MemberAlreadyConnected = "Member.MemberAlreadyConnected";
        public const string MemberCannotConnectToMember = "Member.MemberCannotConnectToMember";
        public const string MemberCannotConnectToSelf = "Member.MemberCannotConnectToSelf";
        public const string PermissionDeniedForMemberType = "Member.PermissionDeniedForMemberType";
        /// <summary>
        /// The deleted and archived states each have their own key.
        /// </summary>
        public const string MemberDeleted = "Member.MemberDeleted";
        public const string MemberArchived = "Member.MemberArchived";
        #endregion
    }
}
