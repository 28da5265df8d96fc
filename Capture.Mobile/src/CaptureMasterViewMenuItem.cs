using Xamarin.Forms;

namespace Capture.Mobile
{
    /// <summary>
    /// One row of the master menu: its text, icon and what tapping it does.
    /// </summary>
    public class CaptureMasterViewMenuItem
    {
        public string Title { get; set; }
        public System.Windows.Input.ICommand Command { get; set; }
        public ImageSource Icon { get; set; }
    }
}
