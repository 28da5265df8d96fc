/*
 * Extends a post detail with in-memory tracking of its uploads and pending operations for the
 * view; these members are marked JsonIgnore, so they are left out of JSON serialisation. Uploads
 * are keyed by task id: AddUpload starts or restarts one at zero, UpdateUpload records progress
 * and drops the entry once progress reaches 1.0, and UploadProgress averages whatever entries
 * remain. Operations are a plain list of ids added by AddOperation and removed by
 * CompleteOperation.
 */
using Capture.Mobile.Shared.ReadModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;

namespace Capture.Mobile.State.Posts
{
    public class PostDetailWithUploadInfo : PostDetail
    {
        [JsonIgnore]
        public ObservableCollection<UploadStatus> Uploads = new ObservableCollection<UploadStatus>();

        public class UploadStatus
        {
            public Guid TaskId { get; set; }
            public double UploadProgress { get; set; }
        }

        [JsonIgnore]
        public int PendingUploads => Uploads.ToList()?.Count ?? 0;

        [JsonIgnore]
        public ObservableCollection<Guid> Operations = new ObservableCollection<Guid>();

        [JsonIgnore]
        public int PendingOperations => Operations.Count;

        [JsonIgnore]
        public double UploadProgress
        {
            get
            {
                var current = Uploads.ToList();

                if ((current?.Count ?? 0) > 0)
                {
                    // Null entries add nothing to the sum but still count in the divisor; e.g.
                    // entries at 0.2 and 0.6 give (0.2 + 0.6) / 2 = 0.4.
                    return current.Where(u => u != null).Sum(s => s.UploadProgress) / current.Count;
                }

                return 0.0;
            }
        }

        public void AddUpload(Guid taskId)
        {
            var add = Uploads?.ToList().FirstOrDefault(upload => upload.TaskId == taskId);

            if (add == null)
            {
                Uploads?.Add(new UploadStatus { TaskId = taskId });
            }
            else
            {
                // An already tracked task is restarted by resetting its progress rather than
                // adding a second entry.
                add.UploadProgress = 0.0;
            }
        }

        public void AddOperation(Guid taskId)
        {
            this.Operations.Add(taskId);
        }

        public void CompleteOperation(Guid taskId)
        {
            // An id that is not in the list is ignored.
            if (this.Operations.Contains(taskId))
            {
                try
                {
                    this.Operations.Remove(taskId);
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        public void UpdateUpload(Guid taskId, double progress)
        {
            var status = Uploads?.ToList().FirstOrDefault(s => s != null && s.TaskId == taskId);

            if (status == null)
                return;

            status.UploadProgress = progress;

            // Finished uploads leave the collection, so they no longer count in PendingUploads or
            // pull the average in UploadProgress.
            if(progress >= 1.0)
            {
                try
                {
                    Uploads.Remove(status);
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }
    }
}
