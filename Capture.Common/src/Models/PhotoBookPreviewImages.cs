/*
 * Holds image URLs for one photo book preview, starting with one element, plus a
 * first-or-last-page flag.
 */
using System;
using System.Collections.Generic;

namespace Capture.Common.Models
{
    public class PhotoBookPreviewImages
    {
        public List<string> ImageUrls { get; set; } = new List<string>{String.Empty};
        public bool FirstOrLastPage { get; set; }
    }
}
