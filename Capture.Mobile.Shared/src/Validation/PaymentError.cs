/*
 * Holds payment error codes as const strings, each prefixed "Payment.". The first region covers
 * payment records, personas, request links, callbacks, references and payment modes. The second
 * region covers ledger entry fields.
 */
namespace Capture.Mobile.Shared.Validation
{
    public class PaymentError
    {
        #region model validation
        public const string AlreadyCreated = "Payment.AlreadyCreated";
        public const string NotCreated = "Payment.NotCreated";
        public const string NotFound = "Payment.NotFound";
        public const string PaymentPersonaNotValid = "Payment.PaymentPersonaNotValid";
        public const string PaymentRequestRequired = "Payment.PaymentRequestRequired";
        public const string InvalidUserType = "Payment.InvalidUserType";
        public const string NoPaymentMethodDefined = "Payment.NoPaymentMethodDefined";
        /// <summary>
        /// The two callback keys separate a callback that is not supported from one whose data
        /// could not be used.
        /// </summary>
        public const string CallbackNotSupported = "Payment.CallbackNotSupported";
        public const string CallbackDataError = "Payment.CallbackDataError";
        public const string CustomerReferenceNotFound = "Payment.CustomerReferenceNotFound";
        public const string OrganisationReferenceNotFound = "Payment.OrganisationReferenceNotFound";
        /// <summary>
        /// WrongPaymentModeSelected and InvalidPaymentMode are distinct keys, so a valid mode used
        /// in the wrong place can be told apart from an unknown mode.
        /// </summary>
        public const string WrongPaymentModeSelected = "Payment.WrongPaymentModeSelected";
        public const string InvalidPaymentMode = "Payment.InvalidPaymentMode";
        public const string PermissionDenied = "Payment.PermissionDenied";
        #endregion

        #region ledger model validation
        /// <summary>
        /// The ledger keys name blank amounts, dates and members, and duplicate or missing payments
        /// for a member.
        /// </summary>
        public const string AmountIsBlank = "Payment.AmountIsBlank";
        public const string PaymentDateIsBlank = "Payment.PaymentDateIsBlank";
        public const string MemberIsBlank = "Payment.MemberIsBlank";
        public const string DetailsAlreadyExist = "Payment.DetailsAlreadyExist";
        public const string PaymentNotFoundForMember = "Payment.PaymentNotFoundForMember";
        #endregion
    }
}
