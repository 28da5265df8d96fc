/*
 * Carries new body text for the message identified by the event id.
 */
using System;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Messages.Events
{
    public class BodyUpdated : Event
    {
        public readonly string Body;

        public BodyUpdated(Guid id, string body)
        {
            Id = id;
            Body = body;
        }
    }
}
