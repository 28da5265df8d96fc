/*
 * Internal event reporting that the upload with the string UploadId has started under the task
 * named by TaskId; the constructor takes taskId before uploadId.
 */
using System;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Posts.Events
{
    public class UploadStarted : InternalEvent
    {
        public readonly string UploadId;
        public readonly Guid TaskId;

        public UploadStarted(Guid id, Guid taskId, string uploadId)
        {
            Id = id;
            UploadId = uploadId;
            TaskId = taskId;
        }
    }
}
