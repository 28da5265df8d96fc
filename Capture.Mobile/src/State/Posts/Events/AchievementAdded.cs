/*
 * Event carrying an achievement summary to add, with the given id set as the event Id.
 */
using System;
using Capture.Mobile.Shared.ReadModels;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Posts.Events
{
    public class AchievementAdded : Event
    {
        public readonly AchievementSummary Achievement;

        public AchievementAdded(Guid id, AchievementSummary achievement)
        {
            Id = id;
            Achievement = achievement;
        }
    }
}
