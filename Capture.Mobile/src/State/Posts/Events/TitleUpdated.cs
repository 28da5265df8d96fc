/*
 * Event carrying a replacement title string, with the given id set as the event Id.
 */
using System;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Posts.Events
{
    public class TitleUpdated : Event
    {
        public readonly string Title;

        public TitleUpdated(Guid id, string title)
        {
            Id = id;
            Title = title;
        }
    }
}
