/*
 * One page of messages, with the total count across all pages and a flag for whether more pages
 * follow.
 */
using System.Collections.Generic;

namespace Capture.Mobile.Shared.ReadModels
{
    public class PaginatedMessagesDetail
    {
        public List<MessageDetail> Messages { get; set; }
        public int TotalMessageCount { get; set; }
        public bool HasMore { get; set; }
    }
}
