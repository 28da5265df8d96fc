/*
 * Salutations: None is 0, then Mr through Dr at 5.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum SalutationType
	{
		None = 0,
		Mr = 1,
		Mrs = 2,
		Miss = 3,
		Ms = 4,
		Dr = 5
	}
}
