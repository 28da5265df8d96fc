/*
 * Subscription kinds, with None as zero and Annual as three.
 */
namespace Capture.Mobile.ViewModels
{
    public enum SubscriptionType
    {
        None = 0,
        Essentials = 1,
        Monthly = 2,
        Annual = 3
    }
}
