/*
 * Pairs an item id and a task id with an upload reference and a progress value.
 */
using System;

namespace WELVOTO.Mobile.Core.Services.Models
{
    public class UploadSummary
    {
        public Guid ItemId { get; set; }
        public Guid TaskId { get; set; }
        public string UploadReference { get; set; }
        public double Progress { get; set; }

        public UploadSummary()
        {
        }
    }
}
