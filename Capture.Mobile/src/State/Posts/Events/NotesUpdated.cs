/*
 * Event carrying replacement notes text, with the given id set as the event Id.
 */
using System;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Posts.Events
{
    public class NotesUpdated : Event
    {
        public readonly string Notes;

        public NotesUpdated(Guid id, string notes)
        {
            Id = id;
            Notes = notes;
        }
    }
}
