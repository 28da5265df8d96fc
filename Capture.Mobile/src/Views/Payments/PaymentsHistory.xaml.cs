/*
 * Code-behind for a payments history page that lets its page model signal when data is ready, then
 * shows either the list or a no-payments label. Selecting a row is cleared immediately, so rows
 * never stay highlighted.
 */
using Capture.Mobile.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamvvm;

namespace Capture.Mobile.Views.Payments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentsHistory : CaptureBasePage<PaymentsHistoryModel>
    {
        public PaymentsHistory ()
		{
			InitializeComponent ();
        }

        protected override void OnAppearing()
        {
            // Replaced on every appearance, so the model always calls back into this page
            // instance.
            this.GetPageModel<PaymentsHistoryModel> ().OnModelReady = new Command(ModelReady);

            LstPaymentsHistory.ItemSelected += (sender, e) =>
            {
                // Clearing the selection below raises ItemSelected again with null, and this check
                // ends that second call.
                if (e.SelectedItem == null)
                    return;

                //Disable selection
                ((ListView)sender).SelectedItem = null;
            };

            base.OnAppearing();
        }

        public void ModelReady()
        {
            var model = this.GetPageModel<PaymentsHistoryModel>();

            // Visibility is changed on the main thread, so the model may signal from any thread.
            Device.BeginInvokeOnMainThread(() => {
                // A null list and an empty list are handled the same way.
                if (model.PaymentSummaryList == null || model.PaymentSummaryList.Count == 0)
                {
                    LblNoPayments.IsVisible = true;
                    LstPaymentsHistory.IsVisible = false;
                }
                else
                {
                    LblNoPayments.IsVisible = false;
                    LstPaymentsHistory.IsVisible = true;
                }
            });
        }
    }
}
