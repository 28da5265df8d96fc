/*
 * A black page bound to FullScreenModel that enables rotation when built and undoes it on back
 * navigation.
 */
using Capture.Mobile.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamvvm;

namespace Capture.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FullScreen : CaptureBasePage<FullScreenModel>
    {
        public FullScreen()
        {
            InitializeComponent();
            BackgroundColor = Color.Black;

            NavigationPage.SetHasNavigationBar(this, true);
            Utils.EnableRotation();
        }

        protected override bool OnBackButtonPressed()
        {
            // Evicting the cached page makes the next visit build a new one, whose constructor
            // turns rotation back on.
            this.RemovePageTypeFromCache<FullScreenModel>();
            Utils.DisableRotation();
         
            return base.OnBackButtonPressed();
        }
    }
    
}
