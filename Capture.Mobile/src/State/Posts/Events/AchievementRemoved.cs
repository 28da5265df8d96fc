/*
 * Event naming, by TargetId, an achievement to remove, with the given id set as the event Id.
 */
using System;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Posts.Events
{
    public class AchievementRemoved : Event
    {
        public readonly Guid TargetId;

        public AchievementRemoved(Guid id, Guid targetId)
        {
            Id = id;
            TargetId = targetId;
        }
    }
}
