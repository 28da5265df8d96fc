/*
 * Supported markets; None is -1, so default(Market) is UK, not None.
 */
namespace Capture.Mobile.Shared.Enums
{
    public enum Market
    {
        None = -1,
        UK = 0,
        India = 1,
        USA = 2,
        UAE = 3
    }

}
