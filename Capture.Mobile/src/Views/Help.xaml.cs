/*
 * Code-behind for the help page that copies its web view's navigation state into the page model.
 * Loading becomes true when navigation starts and false when it ends.
 */
using Capture.Mobile.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamvvm;

namespace Capture.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Help : CaptureBasePage<HelpPageModel>
    {
        public Help()
        {
            InitializeComponent();
        }

        private void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            this.GetPageModel<HelpPageModel>().Loading = true;
        }

        private void webOnEndNavigating(object sender, WebNavigatedEventArgs e)
        {
            this.GetPageModel<HelpPageModel>().Loading = false;
        }
    }
}
