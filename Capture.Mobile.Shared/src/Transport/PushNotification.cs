/*
 * Push message payload: title, text, notification and entity types, ids, and the related entity as
 * a JSON string for the receiver to parse.
 */
namespace Capture.Mobile.Shared.Transport
{
    using System;

    public class PushNotification
    {
        public string Title { get; set; }
        public PushNotificationType NotificationType { get; set; }
        public PushNotificationEntityType NotificationEntityType { get; set; }
        public Guid Id { get; set; }
        public string EntityJSon { get; set; }
        public Guid ItemId { get; set; }
        public string Text { get; set; }
    }
}
