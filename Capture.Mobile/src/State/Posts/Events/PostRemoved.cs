/*
 * Event with no payload beyond its Id, which names the post to remove.
 */
using System;
using WELVOTO.Mobile.Core.State;


namespace Capture.Mobile.State.Posts.Events
{
    public class PostRemoved : Event
    {
        public PostRemoved(Guid id)
        {
            Id = id;
        }
    }
}
