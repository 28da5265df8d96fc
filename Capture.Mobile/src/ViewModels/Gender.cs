/*
 * Gender values, with Unspecified as the default zero.
 */
namespace Capture.Mobile.ViewModels
{
    public enum Gender
    {
        Unspecified = 0,
        Male = 1,
        Female = 2
    }
}
