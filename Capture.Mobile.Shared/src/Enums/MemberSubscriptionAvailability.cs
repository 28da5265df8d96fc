/*
 * Where member subscriptions are offered: PublicAvailability is 0, CaptureOnly is 1.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum MemberSubscriptionAvailability
	{
		PublicAvailability  = 0,
		CaptureOnly = 1
	}
}
