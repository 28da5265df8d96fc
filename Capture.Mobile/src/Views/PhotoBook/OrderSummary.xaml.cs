/*
 * Shows an order summary page that hides its back button, displays alerts requested by its page
 * model while visible, and removes itself from the page cache and navigation stack when it
 * disappears.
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
    public partial class OrderSummary : CaptureBasePage<OrderSummaryModel>
    {
        public OrderSummary()
        {
            InitializeComponent();
        }
        
        protected override void OnAppearing()
        {
            // Subscribed on each appearance and removed again on disappearing, so the handler is
            // attached only while the page is shown.
            this.GetPageModel<OrderSummaryModel>().DisplayAlertRequest += OrderSummary_DisplayAlertRequest;
            NavigationPage.SetHasBackButton(this, false);
            base.OnAppearing();
        }

        private async void OrderSummary_DisplayAlertRequest(object sender, string e)
        {
            await DisplayAlert(AppResources.OrderSummary, e, AppResources.OkButton);
        }

        protected override void OnDisappearing()
        {
            this.RemovePageTypeFromCache<OrderSummaryModel>();
            Navigation.RemovePage(this);
            // Unsubscribing keeps the model's event from holding a reference to this removed page.
            this.GetPageModel<OrderSummaryModel>().DisplayAlertRequest -= OrderSummary_DisplayAlertRequest;
            base.OnDisappearing();
        }
    }
}
