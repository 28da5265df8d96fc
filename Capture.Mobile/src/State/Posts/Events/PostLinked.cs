/*
 * Event linking the post named by LinkedPostId, with the given id set as the event Id.
 */
using System;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Posts.Events
{
    public class PostLinked : Event
    {
        public readonly Guid LinkedPostId;

        public PostLinked(Guid id, Guid linkedPostId)
        {
            Id = id;
            LinkedPostId = linkedPostId;
        }
    }
}
