/*
 * Carries new subject text for the message identified by the event id.
 */
using System;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Messages.Events
{
    public class SubjectUpdated : Event
    {
        public readonly string Subject;

        public SubjectUpdated(Guid id, string subject)
        {
            Id = id;
            Subject = subject;
        }
    }
}
