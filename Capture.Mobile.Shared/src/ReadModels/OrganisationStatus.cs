/*
 * Immutable pair of an organisation's subscription type and subscription status, both readonly
 * fields set by the constructor.
 */
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Shared.ReadModels
{
    public class OrganisationStatus
    {
        public readonly SubscriptionType SubscriptionType;
        public readonly CustomerSubscriptionStatus Status;

        public OrganisationStatus(SubscriptionType type, CustomerSubscriptionStatus status)
        {
            this.SubscriptionType = type;
            this.Status = status;
        }
    }
}
