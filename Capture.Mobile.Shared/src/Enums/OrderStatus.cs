/*
 * Order lifecycle from Created at 0 through Delivered at 6, with Cancelled last at 7.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum OrderStatus
	{
		Created = 0,
		Unpaid = 1,
		Paid = 2,
		Confirmed = 3,
		Processing = 4,
		Dispatched = 5,
		Delivered = 6,
		Cancelled = 7
	}
}
