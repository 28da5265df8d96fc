/*
 * Code-behind for the photo book orders page: it clears list selection after each tap and, only
 * while the page is visible, shows message strings raised by its page model as alerts.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamvvm;

namespace Capture.Mobile.Views.PhotoBook
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewPhotoBookOrders : Common.CaptureBasePage<ViewPhotoBookOrdersModel>
    {
        public ViewPhotoBookOrders()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            OrdersList.ItemSelected += (sender, e) => {
                // Clearing the selection below raises ItemSelected again with a null item, which
                // this check ignores.
                if (e.SelectedItem == null) return;

                var item = (sender as ListView);
                item.SelectedItem = null;
            };

            this.GetPageModel().DisplayAlertRequest += ViewOrders_DisplayAlertRequest;
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // Unsubscribing here, paired with the subscription in OnAppearing, stops alerts while
            // the page is hidden.
            this.GetPageModel().DisplayAlertRequest -= ViewOrders_DisplayAlertRequest;
            base.OnDisappearing();
        }

        void ViewOrders_DisplayAlertRequest(object sender, string e)
        {
            // The page model may raise this event off the UI thread, but DisplayAlert must run on
            // the main thread.
            Device.BeginInvokeOnMainThread(async () => await DisplayAlert(Resx.AppResources.ViewOrders, e, Resx.AppResources.OkButton));
        }
    }
}
