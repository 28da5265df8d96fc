/*
 * Master menu page that reacts to its page model: when navigation starts it closes the flyout of
 * the app's root MasterDetailPage, and the model's alert requests appear as dialogs. Alert
 * handling is attached on appearing and detached on disappearing.
 */
using Capture.Common.Controls;
using Capture.Mobile.Common;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamvvm;

namespace Capture.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CaptureMasterViewMaster : CaptureBasePage<CaptureMasterViewMasterViewModel>
    {
        public CaptureMasterViewMaster()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            this.GetPageModel().NavigationStarted += CaptureMasterViewMaster_NavigatingStarted;
            this.GetPageModel().DisplayAlertRequest += CaptureMaster_DisplayAlertRequest;
            base.OnAppearing();
        }
        protected override void OnDisappearing()
        {
            this.GetPageModel().DisplayAlertRequest -= CaptureMaster_DisplayAlertRequest;
            base.OnDisappearing();
        }
         void CaptureMasterViewMaster_NavigatingStarted(object sender, EventArgs e)
        {
            // Returns early unless the app's root page is a MasterDetailPage.
            var current = Application.Current.MainPage as MasterDetailPage;
            if (current == null)
                return;

            // Hiding the master reveals the detail page being navigated to.
            current.IsPresented = false;
            current.MasterBehavior = MasterBehavior.SplitOnLandscape;
        }

        void CaptureMaster_DisplayAlertRequest(object sender, string e)
        {
            // The event's string payload is the alert message, under localized title and OK texts.
            DisplayAlert(Resx.AppResources.Oops,e,Resx.AppResources.OkButton);
        }
    }
}
