/*
 * Holds order error codes as const strings. Most values repeat the class name as their prefix,
 * "OrderError.", rather than a shorter domain word. The keys cover order creation and changes, the
 * products on an order, the photo book PDF, payment and summary calls, and one key per blank field
 * in the delivery address.
 */
namespace Capture.Mobile.Shared.Validation
{
    public class OrderError
    {
        #region Order validation
        public const string AlreadyCreated = "OrderError.AlreadyCreated";
        public const string NotCreated = "OrderError.NotCreated";
        public const string CannotBeModified = "OrderError.CannotBeModified";
        /// <summary>
        /// The product keys separate several cases: a product that is missing, unspecified, of the
        /// wrong type, given a bad quantity, not ready to order, or added twice.
        /// </summary>
        public const string ProductNotFound = "OrderError.ProductNotFound";
        public const string ProductNotSpecified = "OrderError.ProductNotSpecified";
        public const string ProductTypeNotValid = "OrderError.ProductTypeNotValid";
        public const string ProductQuantityNotValid = "OrderError.ProductQuantityNotValid";
        public const string ProductNotReadyToOrder = "OrderError.ProductNotReadyToOrder";
        public const string ProductAlreadyAdded = "OrderError.ProductAlreadyAdded";
        public const string PhotoBookPdfNotCreated = "OrderError.PhotoBookPdfNotCreated";
        /// <summary>
        /// This key's value uses the "PhotoBook." prefix, although the constant is declared in this
        /// class.
        /// </summary>
        public const string FailedToGetOrder = "PhotoBook.FailedToGetOrder";
        public const string CustomerReferenceNotSet = "OrderError.CustomerReferenceNotSet";
        public const string AddressNotSpecified = "OrderError.AddressNotSpecified";
        /// <summary>
        /// These three keys each name a different failed call, so a single failure can be traced to
        /// the request, the details or the payment.
        /// </summary>
        public const string FailedToGetRequestForOrderSummary = "OrderError.FailedToGetRequestForOrderSummary";
        public const string FailedToGetOrderDetails = "OrderError.FailedToGetOrderDetails";
        public const string FailedToPayForOrder = "OrderError.FailedToPayForOrder";

        //delivery details
        public const string FirstNameIsBlank = "OrderError.FirstNameIsBlank";
        public const string LastNameIsBlank = "OrderError.LastNameIsBlank";
        /// <summary>
        /// Each address key matches exactly one delivery field, down to both the country name and
        /// the country code.
        /// </summary>
        public const string AddressLine1IsBlank = "OrderError.AddressLine1IsBlank";
        public const string AddressLine2IsBlank = "OrderError.AddressLine2IsBlank";
        public const string AddressPostalCodeIsBlank = "OrderError.AddressPostalCodeIsBlank";
        public const string AddressCityIsBlank = "OrderError.AddressCityIsBlank";
        public const string AddressStateIsBlank = "OrderError.AddressStateIsBlank";
        public const string AddressCountryIsBlank = "OrderError.AddressCountryIsBlank";
        public const string AddressCountryCodeIsBlank = "OrderError.AddressCountryCodeIsBlank";
        #endregion
    }
}
