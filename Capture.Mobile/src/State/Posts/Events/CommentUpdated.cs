/*
 * Event carrying the updated version of a comment, with the given id set as the event Id.
 */
using System;
using Capture.Mobile.Shared.ReadModels;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Posts.Events
{
    public class CommentUpdated : Event
    {
        public readonly Comment Comment;

        public CommentUpdated(Guid id, Comment comment)
        {
            Id = id;
            Comment = comment;
        }
    }
}
