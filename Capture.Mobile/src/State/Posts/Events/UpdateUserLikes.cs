/*
 * Event carrying a user identifier for a likes update, with the given id set as the event Id.
 */
using System;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Posts.Events
{
    public class UpdateUserLikes : Event
    {
        public readonly Guid UserId;

        public UpdateUserLikes(Guid id, Guid userId)
        {
            Id = id;
            UserId = userId;
        }
    }
}
