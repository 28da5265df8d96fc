/*
 * Subscription tiers, None to Annual, numbered the same as ChargebeeSubscriptionType.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum SubscriptionType
	{
        None = 0,
		Essentials = 1,
		Monthly = 2,
		Annual = 3
	}
}
