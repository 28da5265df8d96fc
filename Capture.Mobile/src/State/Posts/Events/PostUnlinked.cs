/*
 * Event removing the link to the post named by LinkedPostId, with the given id set as the event
 * Id.
 */
using System;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Posts.Events
{
    public class PostUnlinked : Event
    {
        public readonly Guid LinkedPostId;

        public PostUnlinked(Guid id, Guid linkedPostId)
        {
            Id = id;
            LinkedPostId = linkedPostId;
        }
    }
}
