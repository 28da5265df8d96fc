/*
 * Code-behind for a XAML-compiled page tied to DeviceRegistrationPrepareModel that turns on its
 * navigation bar.
 */
using Xamvvm;

using Capture.Mobile.Common;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Capture.Mobile.Views.LoggedOutViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceRegistrationPrepare : CaptureBasePage<DeviceRegistrationPrepareModel>
    {
        public DeviceRegistrationPrepare()
        {
            // This runs before InitializeComponent, so any HasNavigationBar value set in the XAML
            // replaces it.
            NavigationPage.SetHasNavigationBar(this, true);
            InitializeComponent();
        }
    }
}
