/*
 * Customer subscription states; default(CustomerSubscriptionStatus) yields NoSubscription, which
 * is 0.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum CustomerSubscriptionStatus
	{
		NoSubscription = 0,

		Trial = 1,
		Current = 2,
		Overdue = 3,
		DisabledNonPayment = 4,
		CustomerCancelled = 5
	}
}
