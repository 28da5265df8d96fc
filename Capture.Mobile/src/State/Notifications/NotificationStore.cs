/*
 * Keeps the local list of notifications and applies notification events to it, saving state each
 * time the store's observed stream emits. A raised notification with a new Id first drops earlier
 * notifications for the same post and user, so one notification per post and user is kept; a
 * raised notification with a known Id replaces the stored one. Seen, read and removed events act
 * only when the Id is found and otherwise do nothing.
 */
using Capture.Mobile.Shared.Transport;
using WELVOTO.Mobile.Core.Extensions;
using WELVOTO.Mobile.Core.State;
using System;
using System.Linq;

namespace Capture.Mobile.State.Notifications
{
    public class NotificationStore : Store<Notification>
    {
        private NotificationStore() : base()
        {
            this.Observe().Subscribe(async es =>
            {
                await base.SaveState();
            });
        }

        public static System.Threading.Tasks.Task<NotificationStore> Instance => GetInitialisedInstance<NotificationStore>(_instance);

        public void On(Events.NotificationRaised ev)
        {
            var notifications = base.CurrentState;

            var exists = notifications.FirstOrDefault(e => e.Id == ev.Id);

            if (exists == null)
            {
                // Example: a new notification for post P and user U removes an older one for P and
                // U, but an older one for P and a different user stays.
                if (notifications.Any(n => n.PostId == ev.Notification.PostId))
                {
                    base.RemoveItems(n => n.PostId == ev.Notification.PostId && n.UserId == ev.Notification.UserId);
                }

                base.AddItem(ev.Notification);
                return;
            }

            base.AddOrReplaceItem(ev.Notification);
        }

        public void On(Events.NotificationRemoved ev)
        {
            var noti = base.GetItem(ev.Id);

            if (noti != null)
                base.RemoveItem(noti);
        }

        public void On(Events.NotificationSeen ev)
        {
            var noti = base.GetItem(ev.Id);

            if (noti != null)
                noti.Seen = true;
        }

        public void On(Events.NotificationRead ev)
        {
            var noti = base.GetItem(ev.Id);

            if (noti != null)
                noti.Read = true;
        }

        public override async System.Threading.Tasks.Task SynchroniseAll()
        {
            await _completedTask;
        }

        private static readonly NotificationStore _instance = new NotificationStore();
    }
}
