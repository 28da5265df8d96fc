/*
 * Shows the employee registration page and turns its page model's alert requests into dialogs.
 * Each appearance awaits the model's Init and then subscribes to alerts, and each disappearance
 * unsubscribes.
 */
using Capture.Mobile.Common;
using Capture.Mobile.Resx;
using Xamarin.Forms.Xaml;
using Xamvvm;

namespace Capture.Mobile.Views.LoggedOutViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterEmployee : CaptureBasePage<RegisterEmployeeModel>
    {
        public RegisterEmployee()
        {
            this.InitializeComponent();
        }

        protected override async void OnAppearing()
        {

            // This is awaited before subscribing, so alerts raised during Init are not shown.
            await this.GetPageModel<RegisterEmployeeModel>().Init();

            this.GetPageModel<RegisterEmployeeModel>().DisplayAlertRequest += RegisterEmployee_DisplayAlertRequest;
            base.OnAppearing();
        }

        protected override void OnDisappearing() {
            // Without this, each return to the page would add another handler and show duplicate
            // dialogs.
            this.GetPageModel<RegisterEmployeeModel>().DisplayAlertRequest -= RegisterEmployee_DisplayAlertRequest;
            base.OnDisappearing();
        }

        private void RegisterEmployee_DisplayAlertRequest(object sender, string e) {
            this.DisplayAlert(AppResources.EmployeeRegistration, e, AppResources.OkButton);
        }
    }
}
