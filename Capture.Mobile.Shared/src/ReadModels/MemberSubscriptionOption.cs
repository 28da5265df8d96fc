/*
 * One subscription option offered to members: its type, reminder and grace day counts,
 * availability, and a list of priced plans. The constructor starts Plans as an empty list, but the
 * public setter can still replace it.
 */
using Capture.Mobile.Shared.Enums;
using System.Collections.Generic;

namespace Capture.Mobile.Shared.ReadModels
{
    public class MemberSubscriptionOption
    {
        public string Id { get; set; }
        public string Description { get; set; }
        public SubscriptionType SubscriptionType { get; set; }
        public int ReminderDays { get; set; }
        public int GraceDays { get; set; }
        public List<MemberSubscriptionOptionPlan> Plans { get; set; }
        public MemberSubscriptionAvailability MemberSubscriptionAvailability { get; set; }

        public MemberSubscriptionOption()
        {
            Plans = new List<MemberSubscriptionOptionPlan>();
        }
    }
}
