/*
 * Error codes for organisation operations, each a string of "Organisation." plus its constant's
 * name, with one exception noted at AddressPostCodeRequired. Constants are grouped by area: setup
 * and lookup, profile field checks, subscriptions, payment provider and card handling, data
 * retrieval, invoices, member linking, address, contact and web details. Because they are const,
 * callers hold copies of the text at compile time, so changing a value requires rebuilding every
 * assembly that uses it.
 */
namespace Capture.Mobile.Shared.Validation
{
    public static class OrganisationError
    {
		/// <summary>
		/// AlreadyCreated, NotCreated and NotFound share the common prefix and differ only in the
		/// suffix, so compare whole strings, not prefixes.
		/// </summary>
		public const string AlreadyCreated = "Organisation.AlreadyCreated";
		public const string NotCreated = "Organisation.NotCreated";
		public const string NotFound = "Organisation.NotFound";
		public const string UnknownError = "Organisation.UnknownError";
		public const string MarketNotSupported = "Organisation.MarketNotSupported";
		public const string TargetTreeNotFound = "Organisation.TargetTreeNotFound";
		/// <summary>
		/// Each name field has a pair of codes, Blank then TooLong, so an empty name and an
		/// over-long one return different codes.
		/// </summary>
		public const string OrganisationNameIsBlank = "Organisation.OrganisationNameIsBlank";
		public const string OrganisationNameIsTooLong = "Organisation.OrganisationNameIsTooLong";
        public const string ForenameIsBlank = "Organisation.ForenameIsBlank";
        public const string ForenameIsTooLong = "Organisation.ForenameIsTooLong";
		public const string SurnameIsBlank = "Organisation.SurnameIsBlank";
		public const string SurnameIsTooLong = "Organisation.SurnameIsTooLong";
		/// <summary>
		/// Url has four separate codes: blank, too long, invalid and already registered;
		/// WebUrlTooLong and WebUrlNotValid further down are different strings for the web details
		/// section.
		/// </summary>
		public const string UrlIsBlank = "Organisation.UrlIsBlank";
		public const string UrlIsTooLong = "Organisation.UrlIsTooLong";
		public const string UrlIsInvalid = "Organisation.UrlIsInvalid";
		public const string UrlAlreadyRegistered = "Organisation.UrlAlreadyRegistered";
		/// <summary>
		/// Email follows the same Blank, TooLong, Invalid sequence; mobile number, postcode and
		/// country code have only an Invalid code here.
		/// </summary>
		public const string EmailIsBlank = "Organisation.EmailIsBlank";
        public const string EmailIsTooLong = "Organisation.EmailIsTooLong";
		public const string EmailIsInvalid = "Organisation.EmailIsInvalid";
		public const string MobileNumberIsInvalid = "Organisation.MobileNumberIsInvalid";
		public const string PostCodeIsInvalid = "Organisation.PostCodeIsInvalid";
		public const string CountryCodeIsInvalid = "Organisation.CountryCodeIsInvalid";
		public const string ProfileImageNotSet = "Organisation.ProfileImageNotSet";
		/// <summary>
		/// Subscription codes cover a Chargebee subscription added twice, unpaid subscriptions,
		/// unsupported options, and member subscription state or count problems.
		/// </summary>
		public const string ChargebeeSubscriptionAlreadyAdded = "Organisation.ChargebeeSubscriptionAlreadyAdded";
		public const string OrganisationHasUnpaidSubscriptions = "Organisation.OrganisationHasUnpaidSubscriptions";
		public const string SubscriptionsNotSupported = "Organisation.SubscriptionsNotSupported";
		public const string SubscriptionOptionNotSupported = "Organisation.SubscriptionOptionNotSupported";
		public const string NoMemberSubscriptionActive = "Organisation.NoMemberSubscriptionActive";
		public const string MemberSubscriptionExpired = "Organisation.MemberSubscriptionExpired";
		/// <summary>
		/// MemberCountTooBig and MemberCountTooSmall split out-of-range counts by direction.
		/// </summary>
		public const string MemberCountTooBig = "Organisation.MemberCountTooBig";
		public const string MemberCountTooSmall = "Organisation.MemberCountTooSmall";
		/// <summary>
		/// Spelled Canceled with one l in both name and value, unlike CustomerCancelled in the
		/// enums, so string matches must use this exact text.
		/// </summary>
		public const string SubscriptionNotCanceled = "Organisation.SubscriptionNotCanceled";
		public const string NoSubscriptionCustomerRefFound = "Organisation.NoSubscriptionCustomerRefFound";
		public const string MemberSubscriptionPaymentCardNotSet = "Organisation.MemberSubscriptionPaymentCardNotSet";
        /// <summary>
        /// Payment provider codes cover provider lookup and support, bank account and payout setup,
        /// adding, removing or lacking a card, terms acceptance, and customer lookup.
        /// </summary>
        public const string PaymentProviderNotUpdated = "Organisation.PaymentProviderNotUpdated";
        public const string PaymentProviderNotFound = "Organisation.PaymentProviderNotFound";
        public const string PaymentProviderNotSupported = "Organisation.PaymentProviderNotSupported";
        public const string NoBankAccountSpecifiedForPayments = "Organisation.NoBankAccountSpecifiedForPayments";
        public const string PaymentProviderPaymentMethodStatusUpdateFailed = "Organisation.PaymentProviderPaymentMethodStatusUpdateFailed";
        public const string PaymentProviderAccountNotCreated = "Organisation.PaymentProviderAccountNotCreated";
        public const string PaymentProviderCustomerNotCreated = "Organisation.PaymentProviderCustomerNotCreated";
        public const string PaymentProviderBankAccountError = "Organisation.PaymentProviderBankAccountError";
        public const string PaymentPayoutMethodStatusNotUpdated = "Organisation.PaymentPayoutMethodStatusNotUpdated";
        public const string PaymentProviderRemoveBankAccountError = "Organisation.PaymentProviderRemoveBankAccountError";
        public const string PaymentProviderAddCardError = "Organisation.PaymentProviderAddCardError";
        public const string PaymentProviderRemoveCardError = "Organisation.PaymentProviderRemoveCardError";
        /// <summary>
        /// PaymentProviderNoCardError, PaymentProviderCardNotSetError and
        /// MemberSubscriptionPaymentCardNotSet are three different strings for a missing card;
        /// choose by the area that reports it.
        /// </summary>
        public const string PaymentProviderNoCardError = "Organisation.PaymentProviderNoCardError";
        public const string PaymentProviderFailedToAcceptTerms = "Organisation.PaymentProviderFailedToAcceptTerms";
        public const string PaymentProviderCustomerNotFound = "Organisation.PaymentProviderCustomerNotFound";

        /// <summary>
        /// InvalidStripeCustomerParameters names Stripe directly, unlike the provider-neutral codes
        /// above; the age and document size codes relate to customer details.
        /// </summary>
        public const string InvalidStripeCustomerParameters = "Organisation.InvalidStripeCustomerParameters";
        public const string PaymentProviderCustomerReferenceNotSet = "Organisation.PaymentProviderCustomerReferenceNotSet";
        public const string PaymentProviderCustomerAgeError = "Organisation.PaymentProviderCustomerAgeError";
        public const string PaymentProviderCustomerDocumentSizeError = "Organisation.PaymentProviderCustomerDocumentSizeError";
        /// <summary>
        /// Organisation-as-customer codes: creating the customer and adding, removing or charging
        /// its card each fail with their own code.
        /// </summary>
        public const string FailedToCreateOrganisationAsCustomer = "Organisation.FailedToCreateOrganisationAsCustomer";
        public const string FailedToAddOrganisationCard = "Organisation.FailedToAddOrganisationCard";
        public const string FailedToRemoveOrganisationCard = "Organisation.FailedToRemoveOrganisationCard";
        public const string FailedToChargeOrganisationCard = "Organisation.FailedToChargeOrganisationCard";
		/// <summary>
		/// Each FailedToGet code names the item that could not be fetched, such as summary, detail
		/// or members; FailToGetCustomerReference uses Fail, not Failed.
		/// </summary>
		public const string FailedToGetSummary = "Organisation.FailedToGetSummary";
		public const string FailedToGetActiveMemberSubscription = "Organisation.FailedToGetActiveMemberSubscription";
		public const string FailedToGetDetail = "Organisation.FailedToGetDetail";
		public const string FailToGetCustomerReference = "Organisation.FailToGetCustomerReference";
		public const string PermissionDenied = "Organisation.PermissionDenied";
		public const string MemberSubscriptionPaymentStatusError = "Organisation.MemberSubscriptionPaymentStatusError";
		public const string FailedToGetInclusionOfTransactionFees = "Organisation.FailedToGetInclusionOfTransactionFees";
		public const string FailedToAddCustomerToPaymentProvider = "Organisation.FailedToAddCustomerToPaymentProvider";
		public const string FailedToGetPaymentProviderDefaultCard = "Organisation.FailedToGetPaymentProviderDefaultCard";
        public const string PaymentProviderCardNotSetError = "Organisation.PaymentProviderCardNotSetError";
		public const string FailedToGetPaymentProviderCustomerReference = "Organisation.FailedToGetPaymentProviderCustomerReference";
		public const string FailedToGetOrganisationId = "Organisation.FailedToGetOrganisationId";
        public const string FailedToGetMembers = "Organisation.FailedToGetMembers";

        /// <summary>
        /// Invoice and PDF generation errors are separate, so a failed invoice build and a failed
        /// PDF render can be told apart.
        /// </summary>
        public const string ErrorGeneratingInvoice = "Organisation.ErrorGeneratingInvoice";
        public const string ErrorGeneratingPdf = "Organisation.ErrorGeneratingPdf";

        /// <summary>
        /// Member linking codes: a member link code file not found, proxies not found for connected
        /// members, and an error retrieving members.
        /// </summary>
        public const string MemberLinkCodeFileNotFound = "Organisation.MemberLinkCodeFileNotFound";
        public const string ConnectedMembersProxiesNotFound = "Organisation.ConnectedMembersProxiesNotFound";
        public const string ErrorRetrievingMembers = "Organisation.ErrorRetrievingMembers";

        // Organisation Address error constants:
        public const string AddressNotSpecified = "Organisation.AddressNotSpecified";
        /// <summary>
        /// Address codes split Required from TooLong for each line; AddressLine2 has no Required
        /// code, and AddressNotSpecified stands for the address as a whole.
        /// </summary>
        public const string AddressLine1Required = "Organisation.AddressLine1Required";
        public const string AddressLine1TooLong = "Organisation.AddressLine1TooLong";
        public const string AddressLine2TooLong = "Organisation.AddressLine2TooLong";
        public const string AddressTownRequired = "Organisation.AddressTownRequired";
        public const string AddressTownTooLong = "Organisation.AddressTownTooLong";
        /// <summary>
        /// The value is "Organisation.PostCodeRequired", without the Address part of the constant's
        /// name, so text comparisons must use that exact string.
        /// </summary>
        public const string AddressPostCodeRequired = "Organisation.PostCodeRequired";

        // Organisation Contact error constants:
        public const string ContactNameRequired = "Organisation.ContactNameRequired";
        public const string ContactNameTooLong = "Organisation.ContactNameTooLong";
        /// <summary>
        /// ContactNumberRequired and ContactNumberTooLong mirror the name pair, so each contact
        /// field reports empty and over-long input separately.
        /// </summary>
        public const string ContactNumberRequired = "Organisation.ContactNumberRequired";
        public const string ContactNumberTooLong = "Organisation.ContactNumberTooLong";

        // Organisation Web details error constants
        public const string WebUrlTooLong = "Organisation.WebUrlTooLong";
        /// <summary>
        /// WebUrlNotValid differs from UrlIsInvalid above in both naming pattern and text, so the
        /// two must not be swapped.
        /// </summary>
        public const string WebUrlNotValid = "Organisation.WebUrlNotValid";
	}
}
