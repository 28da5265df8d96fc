using Xamarin.Forms;

namespace Capture.Common.Controls
{
    /// <summary>
    /// ViewCell that the platform renderer paints in SelectedBackgroundColor while it is selected.
    /// </summary>
    public class ExtendedViewCell : ViewCell
    {
        public Color SelectedBackgroundColor { get; set; }
    }
}
