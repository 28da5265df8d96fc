/*
 * Picks a cover image by post and artifact, with an optional crop.
 */
using System;

namespace Capture.Mobile.Shared.WriteModels
{
    public class PhotoBookCoverImage
    {
        public Guid PostId { get; set; }

        public Guid ArtifactId { get; set; }

        public bool Crop { get; set; }
    }
}
