/*
 * Data holder for one member subscription: identity, customer reference, type, start and end
 * dates, a member count against a target count, cancellation, payment status and method, activity,
 * and availability. It has no logic.
 */
using Capture.Mobile.Shared.Enums;
using System;

namespace Capture.Mobile.Shared.ReadModels
{
    public class ActiveMemberSubscription
    {
        public string Id { get; set; }
        public string CustomerReference { get; set; }
        public string Description { get; set; }
        public MemberSubscriptionType SubscriptionType { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int MemberCount { get; set; }
        public int TargetMemberCount { get; set; }
        public bool Cancelled { get; set; }
        /// <summary>
        /// Nullable, unlike StartDate and EndDate, so it can be left empty.
        /// </summary>
        public DateTime? CancellationDate { get; set; }
        public SubscriptionPaymentStatus PaymentStatus { get; set; }
        public MemberSubscriptionActivityStatus MemberSubscriptionActivityStatus { get; set; }
        public MemberSubscriptionAvailability MemberSubscriptionAvailability { get; set; }
        public SubscriptionPaymentMethod PaymentMethod { get; set; }
    }
}
