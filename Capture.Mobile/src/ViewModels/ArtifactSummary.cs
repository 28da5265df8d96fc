/*
 * A plain settable data holder with no logic or change notification: a path, a span count, an
 * enabled flag, a file type and three Xamarin image sources.
 */
using Xamarin.Forms;

namespace Capture.Mobile.ViewModels
{
	public class ArtifactSummary
	{
		#region "Properties"

		public string Path { get; set; }
		public int Colspan { get; set; }
		public bool Enabled { get; set; }
		public Shared.Enums.FileType FileType { get; set; }
		public ImageSource ThumbnailImage { get; set; }
		public ImageSource MediumImage { get; set; }
		public ImageSource LargeImage { get; set; }

		#endregion
	}
}
