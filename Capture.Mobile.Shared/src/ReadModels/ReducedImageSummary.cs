/*
 * A smaller rendition of an image: its kind, URL and file size.
 */
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Shared.ReadModels
{
	public class ReducedImageSummary
	{
		public ReducedImageType ImageType { get; set; }
		public string Url { get; set; }
		public long FileSize { get; set; }
	}
}
