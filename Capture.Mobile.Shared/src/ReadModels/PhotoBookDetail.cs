using System;
using System.Collections.Generic;
using WELVOTO.Mobile.Models.Transport;

namespace Capture.Mobile.Shared.ReadModels
{
	/// <summary>
	/// Read model for a photo book and its output PDF; carries the filters used to pick
	/// observations and the prices quoted for the rendered book.
	/// </summary>
	public class PhotoBookDetail : IStatefulItem
	{
		public Guid Id { get; set; }

		public DateTime DateCreated { get; set; }

		/// <summary>
		/// This is to be in the ProxyId space
		/// </summary>
		public Guid CreatedByUserId { get; set; }

		public string Title { get; set; }

		/// <summary>
		/// Members whose observations are selected for the book.
		/// </summary>
		public List<Guid> MemberIds { get; set; }

		/// <summary>
		/// Both date bounds are optional; null leaves that side of the range open.
		/// </summary>
		public DateTime? DateFrom { get; set; }

		public DateTime? DateTo { get; set; }

		public bool IncludeFavouriteObservationsOnly { get; set; }

		/// <summary>
		/// This specifies whether or not to include the ObservationNote.Title on the outputted book
		/// </summary>
		public bool IncludeObservationTitle { get; set; }

		/// <summary>
		/// This specifies whether or not to include the ObservationNote.Notes on the outputted book
		/// </summary>
		public bool IncludeObservationNotes { get; set; }

		/// <summary>
		/// When sending observation notes to the PhotoBook function, we can specify whether we want to crop their images. This is a book-wide flag, and needs to be agreed and have been consistently used at time of creating the output pdf file.
		/// </summary>
		public bool CropObservationImages { get; set; }

		public string PdfFilePath { get; set; }

		/// <summary>
		/// Page count of the PDF at PdfFilePath, read together with BookPrice and ExtraPagesPrice
		/// when pricing.
		/// </summary>
		public int PdfPageCount { get; set; }

		public decimal BookPrice { get; set; }

		public decimal ExtraPagesPrice { get; set; }

		/// <summary>
		/// The int key pairs each preview artifact with a position; starts empty rather than null
		/// so callers can add straight away.
		/// </summary>
		public List<KeyValuePair<int, ArtifactSummary>> PreviewImageArtifacts { get; set; } = new List<KeyValuePair<int, ArtifactSummary>>();

		public bool IsEditable { get; set; }

		public bool IsModifiable { get; set; }

		public bool IsArchived { get; set; }
	}
}
