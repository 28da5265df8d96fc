/*
 * Shows the registration page and turns each message from its page model's DisplayAlertRequest
 * event into an alert dialog, listening only between appearing and disappearing.
 */
using Capture.Mobile.Common;
using Capture.Mobile.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamvvm;

namespace Capture.Mobile.Views.LoggedOutViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Register : CaptureBasePage<RegisterModel>
    {
        public Register()
        {
            NavigationPage.SetHasNavigationBar(this, true);
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // Paired with the removal in OnDisappearing, so returning to the page doesn't stack
            // duplicate handlers.
            this.GetPageModel().DisplayAlertRequest += Register_DisplayAlertRequest;
            base.OnAppearing();
        }

        /// <summary>
        /// The event's string becomes the alert body under a fixed title.
        /// </summary>
        async void Register_DisplayAlertRequest(object sender, string e)
        {
            await DisplayAlert(AppResources.OrganisationRegistration, e, AppResources.OkButton);
        }

        protected override void OnDisappearing()
        {
            this.GetPageModel().DisplayAlertRequest -= Register_DisplayAlertRequest;
            base.OnDisappearing();
        }
    }
}
