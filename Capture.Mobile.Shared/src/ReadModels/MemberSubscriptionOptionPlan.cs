/*
 * One plan within a subscription option: code, description, required flag, member count and
 * decimal price.
 */
namespace Capture.Mobile.Shared.ReadModels
{
    public class MemberSubscriptionOptionPlan
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public bool Required { get; set; }
        public int MemberCount { get; set; }
        public decimal Price { get; set; }
    }
}
