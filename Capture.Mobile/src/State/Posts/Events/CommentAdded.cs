/*
 * Event carrying a new comment, with the given id set as the event Id.
 */
using System;
using Capture.Mobile.Shared.ReadModels;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Posts.Events
{
    public class CommentAdded : Event
    {
        public readonly Comment Comment;

        public CommentAdded(Guid id, Comment comment)
        {
            Id = id;
            Comment = comment;
        }
    }
}
