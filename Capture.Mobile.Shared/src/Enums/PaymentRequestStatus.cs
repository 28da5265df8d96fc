/*
 * Payment request states: Pending at 0, then InProgress, Paid, and OverDue at 3.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum PaymentRequestStatus
	{
		Pending = 0,
		InProgress = 1,
		Paid = 2,
		OverDue = 3
	}
}
