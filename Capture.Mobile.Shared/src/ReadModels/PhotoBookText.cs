/*
 * Text shown in a photo book, with a display flag held by DisplayItem.
 */
namespace Capture.Mobile.Shared.ReadModels
{
	public class PhotoBookText : DisplayItem
	{
		public PhotoBookText(string text, bool display) : base(display)
		{
			Text = text;
		}

		public string Text { get; set; }
	}
}
