/*
 * Payout method setup states: None is 0, Added is 1 and Confirmed is 2.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum PayoutMethodStatus
	{
		None = 0,
		Added = 1,
		Confirmed = 2
	}
}
