/*
 * Internal event reporting progress for one upload, identified by the string UploadId within the
 * task named by TaskId.
 */
using System;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Posts.Events
{
    public class UploadProgressed : InternalEvent
    {
        public readonly string UploadId;
        public readonly double Progress;
        public readonly Guid TaskId;

        /// <summary>
        /// Arguments come in the order taskId, uploadId, progress, and progress is stored as given
        /// with no range check.
        /// </summary>
        public UploadProgressed(Guid id, Guid taskId, string uploadId, double progress)
        {
            Id = id;
            TaskId = taskId;
            UploadId = uploadId;
            Progress = progress;
        }
    }
}
