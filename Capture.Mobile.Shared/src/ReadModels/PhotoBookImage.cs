/*
 * One image placed in a photo book, with its display flag held by the DisplayItem base and a crop
 * choice that can still change after construction.
 */
using System;
using System.Collections.Generic;

namespace Capture.Mobile.Shared.ReadModels
{
	public class PhotoBookImage : DisplayItem
	{
		public PhotoBookImage(Guid artifactId, string url, List<ReducedImageSummary> reducedImages, bool display, bool crop) :
			base(display)
		{
			ArtifactId = artifactId;
			Url = url;
			// A null list becomes empty, so ReducedImages is never null after construction.
			ReducedImages = reducedImages ?? new List<ReducedImageSummary>();
			Crop = crop;
		}

		public Guid ArtifactId { get; }

		public string Url { get; }

		public List<ReducedImageSummary> ReducedImages { get; }

		public bool Crop { get; set; }
	}
}
