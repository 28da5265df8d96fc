/*
 * Shows a photo book list page whose list clears each selection as soon as it is made, and which
 * turns alert text raised by its page model into a dialog while the page is visible.
 */
using Capture.Mobile.Resx;
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamvvm;

namespace Capture.Mobile.Views.PhotoBook
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoBooksList : Capture.Mobile.Common.CaptureBasePage<PhotoBooksListModel>
    {
        public PhotoBooksList()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            ListPhotoBooks.ItemSelected += (sender, e) =>
            {
                // Setting SelectedItem to null raises ItemSelected again with a null item, so this
                // check ends that second call.
                if (e.SelectedItem == null) return;
                ((ListView)sender).SelectedItem = null;
            };
            this.GetPageModel<PhotoBooksListModel>().DisplayAlertRequest += PhotobookList_DisplayAlertRequest;
            base.OnAppearing();
        }

        void PhotobookList_DisplayAlertRequest(object sender, string e)
        {
            // Marshals to the main thread so the dialog can be shown even if the model raises the
            // event from another thread.
            Device.BeginInvokeOnMainThread(async () => 
            {
                await DisplayAlert(AppResources.PhotoBooks, e, AppResources.OkButton);
            });
        }

        protected override void OnDisappearing()
        {
            // Undoes the subscription made in OnAppearing, so a hidden page shows no model alerts.
            this.GetPageModel<PhotoBooksListModel>().DisplayAlertRequest -= PhotobookList_DisplayAlertRequest;
            base.OnDisappearing();
        }
    }
}
