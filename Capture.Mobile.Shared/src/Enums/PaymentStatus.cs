/*
 * Payment outcomes: Pending at 0 is the default, then Paid and Failed.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum PaymentStatus
	{
		Pending = 0,
		Paid = 1,
		Failed = 2
	}
}
