/*
 * Subscription payment methods: Manual at 0 is the default, Automatic is 1.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum SubscriptionPaymentMethod
	{
		Manual = 0,
		Automatic = 1
	}
}
