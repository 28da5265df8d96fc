/*
 * Links an organisation to a payment provider through an identifier string, together with the
 * status of its payout method.
 */
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Shared.ReadModels
{
    public class OrganisationPaymentProviderInfo
    {
        public PaymentProvider PaymentProvider { get; set; }
        public string OrganisationIdentifier { get; set; }
        public PayoutMethodStatus PayoutMethethodStatus { get; set; }
    }
}
