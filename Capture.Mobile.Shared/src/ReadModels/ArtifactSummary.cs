/*
 * Describes a stored file by type, URL and size, and an avatar that points at such a file; both
 * carry lists of reduced image versions.
 */
using System;
using System.Collections.Generic;
using WELVOTO.Mobile.Models.Transport;
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Shared.ReadModels
{
    public class ArtifactSummary : IStatefulItem
    {
        public ArtifactSummary()
        {
            ReducedImages = new List<ReducedImageSummary>();
        }

        public Guid Id { get; set; }
        public FileType FileType { get; set; }
        public string Url { get; set; }
        public long FileSize { get; set; }
        public List<ReducedImageSummary> ReducedImages { get; set; }
    }

    public class Avatar
    {
        public AvatarType AvatarType { get; set; }
        public Guid AvatarId { get; set; }
        public Guid ArtifactId { get; set; }
        /// <summary>
        /// Unlike ArtifactSummary, Avatar does not create this list, so it stays null until set.
        /// </summary>
        public List<ReducedImageSummary> ReducedImages { get; set; }

        public Avatar()
        {
        }
    }
}
