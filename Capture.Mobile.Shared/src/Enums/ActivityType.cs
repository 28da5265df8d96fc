/*
 * Lists kinds of activity recorded, from Created through to Related.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum ActivityType
	{
		Created,
		Tagged,
		Commented,
		Mentioned,
		Related
	}
}
