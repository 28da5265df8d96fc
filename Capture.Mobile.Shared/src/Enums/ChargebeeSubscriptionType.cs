/*
 * Chargebee subscription tiers: None is 0, then Essentials, Monthly and Annual.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum ChargebeeSubscriptionType
	{
		None = 0,
		Essentials = 1,
		Monthly = 2,
		Annual = 3
	}
}
