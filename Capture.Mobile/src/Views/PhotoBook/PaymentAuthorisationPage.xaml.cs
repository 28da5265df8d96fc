/*
 * Code-behind that forwards the web view's navigation events to the bound page model and shows
 * alerts the model asks for. Each forwarding handler looks up the model and does nothing if none
 * is attached yet.
 */
using Capture.Mobile.Common;
using Capture.Mobile.Resx;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamvvm;

namespace Capture.Mobile.Views.PhotoBook
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PaymentAuthorisationPage : CaptureBasePage<PaymentAuthorisationModel>
	{
		public PaymentAuthorisationPage()
		{
			InitializeComponent();

            // These handlers are attached after InitializeComponent because that call creates the
            // named WebView control.
            WebView.Navigating += NavigationStarting;
            WebView.Navigated += NavigationComplete;
		}

		public void NavigationStarting(object sender, EventArgs e)
        {
            var pageModel = this.GetPageModel<PaymentAuthorisationModel>();

            if (pageModel != null)
            {
                pageModel.NavigationStarting(sender, e);
            }
        }

        public void NavigationComplete(object sender, EventArgs e)
        {
            var pageModel = this.GetPageModel<PaymentAuthorisationModel>();

            if (pageModel != null)
            {
                pageModel.NavigationComplete(sender, e);
            }
        }

        protected override void OnAppearing()
		{
			this.GetPageModel<PaymentAuthorisationModel>().DisplayAlertRequest += DisplayAlertRequest;

			base.OnAppearing();
		}

		private void DisplayAlertRequest(object sender, string e)
		{
			// DisplayAlert is a UI call, so it is queued onto the main thread instead of running
			// on the thread that raised the event.
			Device.BeginInvokeOnMainThread(async () =>
			{
				// The title and button text come from localized resources, and the message body is
				// the string the model passed.
				await DisplayAlert(AppResources.PaymentRequest, e, AppResources.OkButton);
			});

		}
	}
}
