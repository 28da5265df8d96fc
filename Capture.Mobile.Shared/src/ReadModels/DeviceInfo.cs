/*
 * Description of one device: id, platform, version, model and idiom strings, and the device id
 * used for push notifications.
 */
namespace Capture.Mobile.Shared.ReadModels
{
    using System;

    public class DeviceInfo
    {
        public Guid Id { get; set; }
        public string Description { get; set; }
        public string Platform { get; set; }
        public string Version { get; set; }
        public string Model { get; set; }
        public string Idiom { get; set; }
        public string PushNotificationDeviceId { get; set; }
    }
}
