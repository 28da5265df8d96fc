/*
 * Notification events that each set the inherited Id to the notification they concern, which
 * NotificationStore uses to find the item; NotificationRaised also carries the full notification
 * and takes its Id from it, so the notification passed in must not be null.
 */
using Capture.Mobile.Shared.Transport;
using WELVOTO.Mobile.Core.State;
using System;

namespace Capture.Mobile.State.Notifications.Events
{
    public class NotificationRead : Event
    {
        public NotificationRead(Guid id)
        {
            this.Id = id;
        }
    }

    public class NotificationSeen : Event
    {
        public NotificationSeen(Guid id)
        {
            this.Id = id;
        }
    }

    public class NotificationRaised : Event
    {
        public readonly Notification Notification;

        public NotificationRaised(Notification notification)
        {
            this.Id = notification.Id;
            this.Notification = notification;
        }
    }

    public class NotificationRemoved : Event
    {
        public NotificationRemoved(Guid id)
        {
            this.Id = id;
        }
    }
}
