/*
 * Plays a media file full-height on a page and shows alerts raised by its view model. On appearing
 * it subscribes to the model's alert and ready events and enables rotation. The ready event passes
 * a file path straight to the video view. On disappearing it detaches the alert handler and turns
 * rotation off.
 */
using System;
using Capture.Common.Controls;
using Capture.Mobile.Common;
using Capture.Mobile.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamvvm;

namespace Capture.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [DisableCache]
    public partial class MediaPlayer : CaptureBasePage<MediaPlayerViewModel>
    {
        public MediaPlayer()
        {
            InitializeComponent();
            // Height is the main page's height divided by its Scale; with height 800 and Scale 1
            // the request is 800.
            var height = Application.Current.MainPage.Height;
            var heightPixelDensity = Application.Current.MainPage.Scale;
            VideoView.IsVisible = true;
            VideoView.HorizontalOptions = LayoutOptions.CenterAndExpand;
            VideoView.HeightRequest = height / heightPixelDensity;
            VideoView.VerticalOptions = LayoutOptions.CenterAndExpand;
        }

        protected override void OnAppearing()
        {
            this.GetPageModel().DisplayAlertRequest += MediaPlayer_DisplayAlertRequest;
            this.GetPageModel().ModelReady += StartPlayback;
            Utils.EnableRotation();
            base.OnAppearing();
        }

        /// <summary>
        /// Repeats the constructor's sizing on every layout pass, such as after a rotation, so the
        /// request tracks the current main page height.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            var heightFix = Application.Current.MainPage.Height;
            var heightPixelDensity = Application.Current.MainPage.Scale;
            VideoView.IsVisible = true;
            VideoView.HorizontalOptions = LayoutOptions.CenterAndExpand;
            VideoView.HeightRequest = heightFix / heightPixelDensity;
            VideoView.VerticalOptions = LayoutOptions.CenterAndExpand;
            base.OnSizeAllocated(width, height);
        }

        public void StartPlayback(object sender, string file)
        {
            VideoView.FileSource = file;
        }

        protected override void OnDisappearing()
        {
            this.GetPageModel().DisplayAlertRequest -= MediaPlayer_DisplayAlertRequest;
            // Any exception from turning rotation off is swallowed, so leaving the page never
            // fails here.
            try
            {
                Utils.DisableRotation();
            }
            catch (Exception)
            {
            }
        }

        private void MediaPlayer_DisplayAlertRequest(object sender, string e)
        {
            // Marshals the alert to the UI thread, since the event can be raised from any thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await DisplayAlert(AppResources.MediaPlayer, e, AppResources.OkButton);
            });

        }
    }
}
