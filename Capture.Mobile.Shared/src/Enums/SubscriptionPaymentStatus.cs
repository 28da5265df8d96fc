/*
 * Subscription payment states: Internal at 0, then Requested, Paid, and Failed at 3.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum SubscriptionPaymentStatus
	{
		Internal = 0,
		Requested = 1,
		Paid = 2,
		Failed = 3
	}
}
