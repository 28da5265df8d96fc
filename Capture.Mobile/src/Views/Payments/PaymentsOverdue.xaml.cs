/*
 * Page listing overdue payments: on appearing it registers ModelReady as the page model's ready
 * callback, which then shows either the list or a no-payments label.
 */
using Capture.Mobile.Common;
using Xamarin.Forms;
using Xamvvm;

namespace Capture.Mobile.Views.Payments
{
    public partial class PaymentsOverdue : CaptureBasePage<PaymentsOverdueModel>
    {
        public PaymentsOverdue()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            this.GetPageModel().OnModelReady = new Command((() => ModelReady()));
            LstPaymentsOverDue.ItemSelected += (sender, e) =>
            {
                // Setting SelectedItem to null raises ItemSelected again with a null item; this
                // return ends that second pass, so rows never stay highlighted.
                if (e.SelectedItem == null) return;
                ((ListView)sender).SelectedItem = null;
            };
            base.OnAppearing();
        }

        public void ModelReady()
        {
            PaymentsOverdueModel _model = this.GetPageModel();

            // Runs on the UI thread whichever thread invokes OnModelReady.
            Device.BeginInvokeOnMainThread(() =>
            {
                // A null or empty list both count as no payments.
                if (_model.PaymentSummaryList == null || _model.PaymentSummaryList.Count == 0)
                {
                    LblNoPayments.IsVisible = true;
                    LstPaymentsOverDue.IsVisible = false;
                }
                else
                {
                    LblNoPayments.IsVisible = false;
                    LstPaymentsOverDue.IsVisible = true;
                }
            });
        }
    }
}
