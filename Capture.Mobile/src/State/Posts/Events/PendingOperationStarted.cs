/*
 * Internal event marking the start of a pending operation, pairing the tracking TaskId with a
 * string OperationId; the constructor takes taskId before operationId.
 */
using System;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Posts.Events
{
    public class PendingOperationStarted : InternalEvent
    {
        public readonly string OperationId;
        public readonly Guid TaskId;

        public PendingOperationStarted(Guid id, Guid taskId, string operationId)
        {
            Id = id;
            TaskId = taskId;
            OperationId = operationId;
        }
    }
}
