/*
 * How much food was eaten; Unknown at 0 keeps None distinct at 1.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum DiaryFoodQuantity
	{
        Unknown = 0,
		None = 1,
		Some = 2,
		All = 3
	}
}
