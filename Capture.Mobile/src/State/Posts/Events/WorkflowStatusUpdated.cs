/*
 * Event carrying a new PostWorkflowStatus value from the shared enums, with the given id set as
 * the event Id.
 */
using System;
using WELVOTO.Mobile.Core.State;
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.State.Posts.Events
{
    public class WorkflowStatusUpdated : Event
    {
        public readonly PostWorkflowStatus WorkflowStatus;

        public WorkflowStatusUpdated(Guid id, PostWorkflowStatus workflowStatus)
        {
            Id = id;
            WorkflowStatus = workflowStatus;
        }
    }
}
