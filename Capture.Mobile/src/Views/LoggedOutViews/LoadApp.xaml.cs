/*
 * Code-behind for the loading page bound to LoggedOutAppModel; it hides the navigation bar, then
 * builds the XAML content.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Capture.Mobile.Common;
using Xamvvm;

namespace Capture.Mobile.Views.LoggedOutViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadApp : CaptureBasePage<LoggedOutAppModel>
    {
        public LoadApp()
        {
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }
    }
}
