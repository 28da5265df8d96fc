/*
 * Push notification targets, numbered implicitly from Post at 0 through PaymentRequest at 3.
 */
namespace Capture.Mobile.Shared.Transport
{
    public enum PushNotificationEntityType
    {
        Post,
        Report,
        Messaging,
        PaymentRequest
    }
}
