/*
 * Member subscription states that pair having a subscription with its phase; NoSubscription_
 * values run 0 to 3 and Subscription_ values run 4 to 10.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum MemberSubscriptionActivityStatus
	{
		NoSubscription_Active = 0,
		NoSubscription_EndingSoon = 1,
		NoSubscription_GracePeriod = 2,
		NoSubscription_Expired = 3,
		Subscription_Active = 4,
		Subscription_EndingSoon = 5,
		Subscription_EndingSoon_CustomerCancelled = 6,
		Subscription_Expired_GracePeriod = 7,
		Subscription_Expired = 8,
		Subscription_Unpaid_GracePeriod = 9,
		Subscription_Unpaid_Expired = 10
	}
}
