/*
 * Immutable snapshot of a photo book for previewing: type, whether it has been created, title,
 * page count, PDF and image preview URLs, and the base and extra-page prices.
 */
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Shared.ReadModels
{
	public class PhotoBookPreview
	{
		public PhotoBookPreview(
			PhotoBookType photoBookType,
			bool isCreated,
			string title,
			int pageCount,
			string previewPdfUrl,
			string[] previewImageUrls,
			decimal bookPrice,
			decimal extraPagesPrice)
		{
			PhotoBookType = photoBookType;
			IsCreated = isCreated;
			Title = title;
			PageCount = pageCount;
			PreviewPdfUrl = previewPdfUrl;
			// Stored as passed, so null stays null, and the array's elements can still be changed
			// through the caller's reference.
			PreviewImageUrls = previewImageUrls;
			BookPrice = bookPrice;
			ExtraPagesPrice = extraPagesPrice;
		}

		public PhotoBookType PhotoBookType { get; }

		public bool IsCreated { get; }

		public string Title { get; }

		public int PageCount { get; }

		public string PreviewPdfUrl { get; }

		public string[] PreviewImageUrls { get; }

		public decimal BookPrice { get; }

		public decimal ExtraPagesPrice { get; }
	}
}
