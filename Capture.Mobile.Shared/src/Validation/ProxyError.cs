/*
 * Holds proxy error codes as const strings, each prefixed "Proxy.". The keys cover the proxy
 * record and permission, member link codes, confirmation of the mobile number, the payment
 * reference and card, assigning members, and email change requests. Each value is fixed text that
 * any comparison must match exactly.
 */
namespace Capture.Mobile.Shared.Validation
{
    public class ProxyError
    {
        #region model validation
        public const string AlreadyCreated = "Proxy.AlreadyCreated";
        public const string NotCreated = "Proxy.NotCreated";
        public const string NotFound = "Proxy.NotFound";
        public const string PermissionDenied = "Proxy.PermissionDenied";
        /// <summary>
        /// InvalidMemberLinkCode and MemberLinkCodeNotFound are distinct keys, so a malformed code
        /// is reported apart from an unknown one.
        /// </summary>
        public const string InvalidMemberLinkCode = "Proxy.InvalidMemberLinkCode";
        public const string MemberLinkCodeNotFound = "Proxy.MemberLinkCodeNotFound";
        public const string ResendMobileConfirmationCodeFailed = "Proxy.ResendMobileConfirmationCodeFailed";
        public const string MobileNumberAlreadyConfirmed = "Proxy.MobileNumberAlreadyConfirmed";
        /// <summary>
        /// The name carries a one-hour limit on resending a code; no timing is enforced here.
        /// </summary>
        public const string MobileConfirmationCodeAlreadySentLessThanHourAgo = "Proxy.MobileConfirmationCodeAlreadySentLessThanHourAgo";
        /// <summary>
        /// Four payment reference and card keys cover duplicate, failed, missing and unset cases.
        /// </summary>
        public const string PaymentReferenceAlreadyExists = "Proxy.PaymentReferenceAlreadyExists";
        public const string PaymentReferenceCouldntBeCreated = "Proxy.PaymentReferenceCouldntBeCreated";
        public const string PaymentReferenceNotFound = "Proxy.PaymentReferenceNotFound";
        public const string PaymentFailedToAddCard = "Proxy.PaymentFailedToAddCard";
        public const string PaymentProviderCardNotSetError = "Proxy.PaymentProviderCardNotSetError";
        public const string MemberAlreadyAssigned = "Proxy.MemberAlreadyAssigned";
        /// <summary>
        /// The email change keys cover a request that is missing, a duplicate request, and one that
        /// was already processed.
        /// </summary>
        public const string EmailChangeRequestNotFound = "Proxy.EmailChangeRequestNotFound";
        public const string EmailChangeRequestAlreadyCreated = "Proxy.EmailChangeRequestAlreadyCreated";
        public const string EmailChangeRequestAlreadyProcessed = "Proxy.EmailChangeRequestAlreadyProcessed";
        #endregion
    }
}
