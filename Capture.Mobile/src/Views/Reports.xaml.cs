/*
 * Code-behind for the reports page whose two web navigation handlers drive the page model's
 * Loading flag, setting it when a navigation starts and clearing it when one finishes, so the
 * loading state follows each page load.
 */
using Capture.Mobile.Common;
using Capture.Mobile.Shared.Enums;
using Newtonsoft.Json;
using WELVOTO.Mobile.Core.State;
using Capture.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Capture.Mobile.Services;
using WELVOTO.Mobile.Core.Controls;
using Capture.Mobile.Shared.ReadModels;
using Plugin.Connectivity;
using Xamvvm;

namespace Capture.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Reports : CaptureBasePage<ReportsPageModel>
    {
        public Reports()
        {
            InitializeComponent();
        }
        private void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            this.GetPageModel<ReportsPageModel>().Loading = true;
        }

        /// <summary>
        /// WebNavigated is raised after a navigation finishes, whatever its result, so a failed
        /// load also clears the flag.
        /// </summary>
        private void webOnEndNavigating(object sender, WebNavigatedEventArgs e)
        {
            this.GetPageModel<ReportsPageModel>().Loading = false;
        }
    }
}
