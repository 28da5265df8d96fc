/*
 * Event carrying a new recorded date, with the given id set as the event Id.
 */
using System;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Posts.Events
{
    public class DateRecordedUpdated : Event
    {
        public readonly DateTime Date;

        public DateRecordedUpdated(Guid id, DateTime date)
        {
            Id = id;
            Date = date;
        }
    }
}
