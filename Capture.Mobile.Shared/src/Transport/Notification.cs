/*
 * One notification for a user: its origin, type and entity type, the related post and entity ids,
 * a title, and seen and read flags. Timestamp is kept as a string, so any parsing is left to the
 * reader.
 */
namespace Capture.Mobile.Shared.Transport
{
    using Capture.Mobile.Shared.Enums;
    using WELVOTO.Mobile.Models.Transport;
    using System;

    public class Notification : IStatefulItem
    {
        public Guid Id { get; set; }
        public string Origin { get; set; }
        public Guid OriginId { get; set; }
        public Guid UserId { get; set; }
        /// <summary>
        /// Fully qualified so that the Enums type is the one used.
        /// </summary>
        public Capture.Mobile.Shared.Enums.NotificationType NotificationType { get; set; }
        public string Timestamp { get; set; }
        public Guid PostId { get; set; }
        public Guid EntityId { get; set; }
        public string Title { get; set; }
        public bool Seen { get; set; }
        public bool Read { get; set; }
        public PushNotificationEntityType NotificationEntityType { get; set; }
    }
}
