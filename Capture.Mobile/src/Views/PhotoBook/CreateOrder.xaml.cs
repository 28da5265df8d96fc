/*
 * Shows alert messages raised by the page model while the page is on screen, using a dialog titled
 * for order creation with a single OK button.
 */
using System;

using Capture.Mobile.Common;
using Capture.Mobile.Resx;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamvvm;

namespace Capture.Mobile.Views.PhotoBook
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateOrder : CaptureBasePage<CreateOrderModel>
    {
        public CreateOrder()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // Subscribing on each appearance pairs with the removal in OnDisappearing, so alerts
            // only show while visible.
            this.GetPageModel<CreateOrderModel>().DisplayAlertRequest += Order_DisplayAlertRequest;
            base.OnAppearing();
        }

        /// <summary>
        /// Async void fits the event signature; the model doesn't wait for the dialog to close.
        /// </summary>
        private async void Order_DisplayAlertRequest(object sender, string e)
        {
            await this.DisplayAlert(AppResources.CreateOrder, e, AppResources.OkButton);
        }

        protected override void OnDisappearing()
        {
            // Without this, each later appearance would add another handler and show duplicate
            // dialogs.
            this.GetPageModel<CreateOrderModel>().DisplayAlertRequest -= Order_DisplayAlertRequest;
            base.OnDisappearing();
        }
    }
}
