/*
 * Shows either a not-subscribed label or the payments menu, depending on the payment provider the
 * page model reports. Each time the page appears, it hands ModelReady to the model as its
 * OnModelReady command, so the visibility toggle runs whenever that command executes.
 */
using Capture.Mobile.Common;
using Capture.Mobile.Extensions;
using Capture.Mobile.Shared.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamvvm;

namespace Capture.Mobile.Views.Payments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentsMenu : CaptureBasePage<PaymentsMenuModel>
    {
        public PaymentsMenu()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // Set before base.OnAppearing and replaced on every appearance.
            this.GetPageModel().OnModelReady = new Command(ModelReady);
            base.OnAppearing();
        }
        public void ModelReady()
        {
            var model = this.GetPageModel();

            // A missing PaymentsEnabled is treated like PaymentProvider.None: the menu is hidden
            // and the label is shown.
            if (model.PaymentsEnabled == null || model.PaymentsEnabled.PaymentProvider == PaymentProvider.None)
            {
                LblPaymentsNotSubscribed.IsVisible = true;
                FlvPaymentsMenu.IsVisible = false;
            }
            else
            {
                LblPaymentsNotSubscribed.IsVisible = false;
                FlvPaymentsMenu.IsVisible = true;
            }
        }
    }
}
