/*
 * Login page code-behind that hides its navigation bar, builds its XAML layout, and makes the
 * CvUsers view's background transparent whenever the page appears.
 */
using Capture.Mobile.Common;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Capture.Mobile.Views.LoggedOutViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : CaptureBasePage<LoginPageModel>
    {
        public Login()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // Runs on every appearance, not just the first, and before the base OnAppearing.
            CvUsers.BackgroundColor = Color.Transparent;
            base.OnAppearing();
        }

        private void CvUsers_OnPositionSelected(object sender, SelectedPositionChangedEventArgs e)
        {

        }
    }

}
