/*
 * Attainment grades run from Unattained at zero to Exceeding at three.
 */
namespace Capture.Mobile.ViewModels
{
    public enum AttainmentLevel
    {
        Unattained = 0,
        Emerging = 1,
        Expected = 2,
        Exceeding = 3
    }
}
