/*
 * Member subscription payment operations, numbered from 1; no member is 0.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum MemberSubscription_PaymentOperations
	{
		NewSubscription = 1,
		UpgradeMemberCount = 2,
		SubscriptionRenewal = 3
	}
}
