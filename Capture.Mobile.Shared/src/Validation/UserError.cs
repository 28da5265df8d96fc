/*
 * Holds user error codes as const strings, each prefixed "User.". The first region covers the user
 * record and roles, account state, permissions, username, password, email, name and mobile checks,
 * captcha answers, and membership operations on users and roles. The second region holds results
 * of confirmation, reset, email sending, password change and account actions. Most values are the
 * prefix plus the field name. A few differ from their names, and one is a format string, so code
 * that compares or builds these strings must use the values exactly.
 */
namespace Capture.Mobile.Shared.Validation
{
    public class UserError
    {
        #region Model validation
        public const string AlreadyCreated = "User.AlreadyCreated";
        public const string NotCreated = "User.NotCreated";
        public const string NotFound = "User.NotFound";
        public const string RolesNotFound = "User.RolesNotFound";
        public const string UnknownType = "User.UnknownType";
        /// <summary>
        /// AccountLocked and AccountDeleted are separate states, each with its own key.
        /// </summary>
        public const string AccountLocked = "User.AccountLocked";
        public const string AccountDeleted = "User.AccountDeleted";
        public const string PermissionDenied = "User.PermissionDenied";
        public const string EditPermissionDeniedOnAdmin = "User.EditPermissionDeniedOnAdmin";
        public const string NotAssignedToOrganisation = "User.NotAssignedToOrganisation";
        /// <summary>
        /// The two proxy keys split an operation invalid for a proxy user from one invalid for a
        /// user who is not a proxy.
        /// </summary>
        public const string InvalidForProxyException = "User.InvalidForProxyException";
        public const string InvalidForNonProxyException = "User.InvalidForNonProxyException";
        public const string UsernameIsBlank = "User.UsernameIsBlank";
        public const string UsernameIsTooLong = "User.UsernameIsTooLong";
        public const string UsernameIsNotValid = "User.UsernameIsNotValid";
        public const string UsernameAlreadyExists = "User.UsernameAlreadyExists";
        /// <summary>
        /// The password keys separate blank, too long, too short, invalid format, and incorrect for
        /// login.
        /// </summary>
        public const string PasswordIsBlank = "User.PasswordIsBlank";
        public const string PasswordIsTooLong = "User.PasswordIsTooLong";
        public const string PasswordIsTooShort = "User.PasswordIsTooShort";
        public const string PasswordIsNotValid = "User.PasswordIsNotValid";
        public const string PasswordIsIncorrect = "User.PasswordIsIncorrect";
        public const string EmailIsBlank = "User.EmailIsBlank";
        public const string EmailIsTooLong = "User.EmailIsTooLong";
        public const string EmailIsInvalid = "User.EmailIsInvalid";
        public const string EmailAlreadyExists = "User.EmailAlreadyExists";
        /// <summary>
        /// This key covers the case where neither channel is confirmed; EmailNotConfirmed below
        /// names email alone.
        /// </summary>
        public const string EitherEmailOrMobileNotConfirmed = "User.EitherEmailOrMobileNotConfirmed";
        public const string EmailNotConfirmed = "User.EmailNotConfirmed";
        /// <summary>
        /// This value is a composite format string. For example,
        /// string.Format(EmailNotConfirmedDays, 3) yields "User.EmailNotConfirmed.3". Used without
        /// formatting, the "{0}" stays in the text.
        /// </summary>
        public const string EmailNotConfirmedDays = "User.EmailNotConfirmed.{0}";
        public const string ForenameIsBlank = "User.ForenameIsBlank";
        public const string ForenameIsTooLong = "User.ForenameIsTooLong";
        public const string SurnameIsBlank = "User.SurnameIsBlank";
        public const string SurnameIsTooLong = "User.SurnameIsTooLong";
        public const string MobileNumberIsNotValid = "User.MobileNumberIsNotValid";
        public const string ProfileImageNotSet = "User.ProfileImageNotSet";

        // user captcha
        public const string CaptchaIsBlank = "User.CaptchaIsBlank";
        /// <summary>
        /// The value ends in "CaptchaIsNotFound", which differs from the field name.
        /// </summary>
        public const string CaptchaNotFound = "User.CaptchaIsNotFound";
        public const string CaptchaAnswerIsNotCorrect = "User.CaptchaAnswerIsNotCorrect";

        //user membership
        public const string MembershipUserNotSet = "User.MembershipUserNotSet";
        /// <summary>
        /// The membership keys cover the underlying account: a user id, creation, username and
        /// password changes, and adding, reading and removing roles.
        /// </summary>
        public const string MembershipUserIdNotValid = "User.MembershipUserIdNotValid";
        public const string MembershipUserCreateError = "User.MembershipUserCreateError";
        public const string MembershipUsernameNotFound = "User.MembershipUsernameNotFound";
        public const string MembershipUsernameChangeError = "User.MembershipUsernameChangeError";
        public const string MembershipPasswordChangeError = "User.MembershipPasswordChangeError";
        /// <summary>
        /// AlreadyHasRole and DoesntHaveRole are the two sides of one check, used before adding or
        /// removing a role.
        /// </summary>
        public const string MembershipUserAlreadyHasRole = "User.MembershipUserAlreadyHasRole";
        public const string MembershipUserDoesntHaveRole = "User.MembershipUserDoesntHaveRole";
        public const string MembershipFailedToGetRoles = "User.MembershipFailedToGetRoles";
        public const string MembershipFailedToAddRole = "User.MembershipFailedToAddRole";
        public const string MembershipFailedToRemoveRole = "User.MembershipFailedToRemoveRole";
        #endregion

        #region Model messages
        /// <summary>
        /// The keys in this region describe failed or rejected steps, not field validation.
        /// </summary>
        public const string ConfirmEmailTokenIsInvalid = "User.ConfirmEmailTokenIsInvalid";
        /// <summary>
        /// An invalid email token and an expired one have separate keys.
        /// </summary>
        public const string ConfirmEmailTokenExpired = "User.ConfirmEmailTokenExpired";

        public const string ConfirmMobileCodeInvalid = "User.ConfirmMobileCodeInvalid";

        /// <summary>
        /// These three keys cover choosing a confirmation option: one not confirmed, one not valid,
        /// and none confirmed at all.
        /// </summary>
        public const string SelectedOptionNotConfirmed = "User.SelectedOptionNotConfirmed";
        public const string SelectedOptionNotValid = "User.SelectedOptionNotValid";
        public const string NoOptionsConfirmed = "User.NoOptionsConfirmed";

        public const string FailedToSetMobileNumberConfirmCode = "User.FailedToSetMobileNumberConfirmCode";

        public const string FailedToCreatePasswordResetToken = "User.FailedToCreatePasswordResetToken";

        /// <summary>
        /// Names a bad user id read from request headers.
        /// </summary>
        public const string InvalidUserIdInHeaders = "User.InvalidUserIdInHeaders";

        public const string FailedToSendActivationEmail = "User.FailedToSendActivationEmail";

        public const string FailedToSendWelcomeEmail = "User.FailedToSendWelcomeEmail";

        public const string FailedToSendMemberLinkCodeEmail = "User.FailedToSendMemberLinkCodeEmail";

        public const string FailedToChangePassword = "User.FailedToChangePassword";

        public const string IncorrectOldPassword = "User.IncorrectOldPassword";

        public const string IncorrectUserUrl = "User.IncorrectUserUrl";

        /// <summary>
        /// The value reads "FailedToLockAccount", with the words in a different order from the
        /// field name.
        /// </summary>
        public const string LockAccountFailed = "User.FailedToLockAccount";

        /// <summary>
        /// The value reads "FailedToEncryptUserId", which differs from the field name.
        /// </summary>
        public const string UserIdEncryptionFailed = "User.FailedToEncryptUserId";

        public const string FailedToDisableUserAccount = "User.FailedToDisableUserAccount";

        public const string UserLikeTypeNotValid = "User.UserLikeTypeNotValid";
        #endregion
    }
}
