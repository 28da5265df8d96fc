/*
 * Payment states of a member subscription, from 0 No_Outstanding_Payments to 4 Due.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum MemberSubscriptionPaymentStatus
	{
		No_Outstanding_Payments = 0,
		Paid = 1,
		NotDue = 2, 
		InProgress = 3,
		Due = 4
	}
}
