/*
 * Master-detail page typed to LoggedInAppModel, adding nothing beyond its Xamvvm base.
 */
using Xamarin.Forms;
using Xamvvm;

namespace Capture.Mobile.ViewModels
{
    public class LoggedInAppModelPage : BaseMasterDetailPage<LoggedInAppModel>
    {
        public LoggedInAppModelPage()
        {}
    }
}
