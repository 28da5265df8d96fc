/*
 * One page of posts, with the overall post count and a more-pages flag.
 */
using System.Collections.Generic;

namespace Capture.Mobile.Shared.ReadModels
{
    public class PaginatedPostsDetail
    {
        public List<PostDetail> Posts { get; set; }
        public int TotalPostCount { get; set; }
        public bool HasMore { get; set; }
    }
}
