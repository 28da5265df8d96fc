/*
 * Event carrying replacement next-steps text, with the given id set as the event Id.
 */
using System;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Posts.Events
{
    public class NextStepsUpdated : Event
    {
        public readonly string NextSteps;

        public NextStepsUpdated(Guid id, string nextSteps)
        {
            Id = id;
            NextSteps = nextSteps;
        }
    }
}
