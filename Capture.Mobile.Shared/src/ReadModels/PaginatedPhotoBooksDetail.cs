/*
 * One page of photo books, the total across all pages, and a flag for whether another page exists.
 */
using System.Collections.Generic;

namespace Capture.Mobile.Shared.ReadModels
{
    public class PaginatedPhotoBooksDetail
    {
        public List<PhotoBookDetail> PhotoBookDetails { get; set; }
        public int TotalPhotoBookCount { get; set; }
        public bool HasMore { get; set; }
    }
}
