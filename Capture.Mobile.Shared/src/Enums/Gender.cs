/*
 * Gender values; Unspecified is 0, so default(Gender) is Unspecified.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum Gender
	{
		Unspecified = 0,
		Male = 1,
		Female = 2
	}
}
