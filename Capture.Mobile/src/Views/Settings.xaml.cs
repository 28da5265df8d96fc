/*
 * Code-behind for a settings page whose XAML is compiled at build time.
 */
using Capture.Mobile.Common;
using Xamarin.Forms.Xaml;

namespace Capture.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsView : CaptureBasePage<Settings>
    {
        public SettingsView()
        {
            // Creates the controls declared in the page's XAML, so it must run first.
            InitializeComponent();
        }
    }
}
