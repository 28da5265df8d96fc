/*
 * Nappy check results: Unknown is 0, then Dry, Wet and Soiled.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum DiaryNappyState
	{
		Unknown = 0,
		Dry = 1,
		Wet = 2,
		Soiled = 3
	}
}
