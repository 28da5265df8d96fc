/*
 * Payment intervals: None is 0, then Weekly up to Annually at 4.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum PaymentInterval
	{
		None = 0,
		Weekly = 1,
		Monthly = 2,
		Quarterly = 3,
		Annually = 4
	}
}
