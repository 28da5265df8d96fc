/*
 * Code-behind for the photo book preview page. While the page is visible, it shows its page
 * model's alert requests as dialogs on the main thread. It also enables rotation when it appears
 * and disables it when it disappears.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamvvm;

namespace Capture.Mobile.Views.PhotoBook
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Preview
    {
        public Preview()
        {
            InitializeComponent();
        }

        private void Preview_DisplayAlertRequest(object sender, string e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await DisplayAlert(Resx.AppResources.Preview, e, Resx.AppResources.OkButton);
            });
        }

        protected override void OnAppearing()
        {
            this.GetPageModel<PreviewPhotoBookModel>().DisplayAlertRequest += Preview_DisplayAlertRequest;

            Utils.EnableRotation();
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // Removing the handler here pairs with the subscription in OnAppearing, so repeated
            // appearances don't attach the handler more than once.
            this.GetPageModel<PreviewPhotoBookModel>().DisplayAlertRequest -= Preview_DisplayAlertRequest;
            Utils.DisableRotation();
            base.OnDisappearing();
        }
    }
}
