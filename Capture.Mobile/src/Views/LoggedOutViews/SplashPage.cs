/*
 * Splash page view for SplashPageModel, built on the shared base page and compiled from XAML.
 */
namespace Capture.Mobile.Views.LoggedOutViews {
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class SplashPage : global::Capture.Mobile.Common.CaptureBasePage<SplashPageModel> {
        public SplashPage() {
            // Applies only when this page is hosted inside a NavigationPage.
            global::Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }
    }
}
