/*
 * Event naming, by CommentId, a comment to remove under the given event Id.
 */
using System;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Posts.Events
{
    public class CommentRemoved : Event
    {
        public readonly Guid CommentId;

        public CommentRemoved(Guid id, Guid commentId)
        {
            Id = id;
            CommentId = commentId;
        }
    }
}
