/*
 * Code-behind that mirrors the web view's navigation into the page model's Loading flag, true when
 * a navigation starts and false once it completes.
 */
using Capture.Mobile.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamvvm;

namespace Capture.Mobile.Views
{
    /// <summary>
    /// The reports web view for MemberReportsPageModel; the same page as Reports.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MemberReports : CaptureBasePage<MemberReportsPageModel>
    {
        public MemberReports()
        {
            InitializeComponent();
        }

        private void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            // GetPageModel resolves the bound MemberReportsPageModel on each event rather than
            // caching it.
            this.GetPageModel<MemberReportsPageModel>().Loading = true;
        }

        private void webOnEndNavigating(object sender, WebNavigatedEventArgs e)
        {
            this.GetPageModel<MemberReportsPageModel>().Loading = false;
        }
    }
}
