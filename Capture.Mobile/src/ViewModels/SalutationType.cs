/*
 * Salutation values, with None as zero and Dr as five.
 */
namespace Capture.Mobile.ViewModels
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
