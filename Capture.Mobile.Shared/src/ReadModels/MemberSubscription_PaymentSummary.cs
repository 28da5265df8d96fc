/*
 * Summary of one payment request for a member subscription: its id and creation time, the
 * requested action, member count, attempt count, the last attempt's reference and date, and the
 * current payment status.
 */
using Capture.Mobile.Shared.Enums;
using System;

namespace Capture.Mobile.Shared.ReadModels
{
    public class MemberSubscription_PaymentSummary
    {
        public Guid PaymentRequestId { get; set; }
        public DateTime PaymentRequestCreationDate { get; set; }
        public MemberSubscription_PaymentOperations PaymentRequestAction { get; set; }
        public int MemberCount { get; set; }
        public int PaymentAttempts { get; set; }
        public string LastPaymentAttemptReference { get; set; }
        public DateTime LastPaymentAttemptDate { get; set; }
        public SubscriptionPaymentStatus PaymentStatus { get; set; }
    }
}
