using System.Windows.Input;
using Xamarin.Forms;

namespace Capture.Common.Controls
{
    /// <summary>
    /// WebView whose RefreshCommand the platform renderer sets to reload the page.
    /// </summary>
    public class WebViewer : WebView
    {
        public ICommand RefreshCommand { get; set; }
    }
}
