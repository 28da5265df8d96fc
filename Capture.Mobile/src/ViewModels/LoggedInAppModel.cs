/*
 * Stateless Xamvvm page model; the logged-in master-detail page is typed to it.
 */
using Xamarin.Forms;
using Xamvvm;

namespace Capture.Mobile.ViewModels
{
    public class LoggedInAppModel : BasePageModel
    {
        public LoggedInAppModel()
        {

        }
    }
}
