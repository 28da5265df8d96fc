using System;

namespace Capture.Mobile.Shared.ReadModels
{
	/// <summary>
	/// Minimal state needed to decide whether a photo book can be ordered, and at what price.
	/// </summary>
	public class PhotoBookOrderableDetails
	{
		/// <summary>
		/// Gets or sets the PhotoBook Id.
		/// </summary>
		/// <value>
		/// The PhotoBook Id.
		/// </value>
		public Guid Id { get; set; }

		public bool IsEditable { get; set; }

		/// <summary>
		/// Can be checked on its own, apart from IsEditable.
		/// </summary>
		public bool IsReadyToOrder { get; set; }

		public decimal BookPrice { get; set; }

		public decimal ExtraPagesPrice { get; set; }
	}
}
