namespace Capture.Mobile.Shared.Validation
{
    /// <summary>
    /// Error codes for payment requests.
    /// </summary>
    public class PaymentRequestError
    {
        #region model validation
        /// <summary>
        /// The PaymentRequest has already been created.
        /// </summary>
        public const string AlreadyCreated = "PaymentRequest.AlreadyCreated";

        /// <summary>
        /// A PaymentRequest could not be created.
        /// </summary>
        public const string NotCreated = "PaymentRequest.NotCreated";

        /// <summary>
        /// A member does not have any payment requests.
        /// </summary>
        public const string NotFound = "PaymentRequest.NotFound";

        /// <summary>
        /// Invoice was sent before and no longer in awaiting payment state
        /// </summary>
        public const string NotAwaitingPayment = "PaymentRequest.NotAwaitingPayment";

        public const string PaymentPersonaNotValid = "PaymentRequest.PaymentPersonaNotValid";

        public const string ConnectedProxiesRequired = "PaymentRequest.ConnectedProxiesRequired";

        /// <summary>
        /// Raised when the itemised amounts do not add up to the requested total.
        /// </summary>
        public const string ItemisedPaymentsSumNotMatching = "PaymentRequest.ItemisedPaymentsSumNotMatching";

        public const string InvoiceFileNotFound = "PaymentRequest.InvoiceFileNotFound";

        #endregion

        #region ledger model validation

        /// <summary>
        /// The member names are shorter than their values; the value is what gets matched.
        /// </summary>
        public const string Amount = "PaymentRequest.AmountIsBlank";
        public const string PaidDate = "PaymentRequest.PaymentDateIsBlank";
        public const string ReferenceIsBlank = "PaymentRequest.ReferenceIsBlank";
        public const string DetailsAlreadyExist = "PaymentRequest.DetailsAlreadyExist";
        public const string PaymentNotFoundForMember = "PaymentRequest.PaymentNotFoundForMember";
        public const string ErrorGeneratingInvoice = "PaymentRequest.ErrorGeneratingInvoice";
        #endregion
    }
}
