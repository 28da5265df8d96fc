/*
 * SMS delivery outcomes: None is 0 and NumberInvalid is 6.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum SmsStatus
	{
		None = 0,
		Delivered = 1,
		Undelivered = 2,
		Pending = 3,
		Expired = 4,
		Blocked = 5,
		NumberInvalid = 6
	}
}
