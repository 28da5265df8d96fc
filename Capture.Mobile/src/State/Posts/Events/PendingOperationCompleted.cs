/*
 * Internal event marking the operation tracked by TaskId as completed; it derives from
 * InternalEvent rather than Event.
 */
using System;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Posts.Events
{
    public class PendingOperationCompleted : InternalEvent
    {
        public readonly Guid TaskId;
        
        public PendingOperationCompleted(Guid id, Guid taskId)
        {
            Id = id;
            TaskId = taskId;
        }
    }
}
