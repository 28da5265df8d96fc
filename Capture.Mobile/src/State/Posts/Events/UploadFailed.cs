/*
 * Internal event reporting that the upload tracked by TaskId failed, under the given event Id.
 */
using System;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Posts.Events
{
    public class UploadFailed : InternalEvent
    {
        public readonly Guid TaskId;
        
        public UploadFailed(Guid id, Guid taskId)
        {
            Id = id;
            TaskId = taskId;
        }
    }
}
