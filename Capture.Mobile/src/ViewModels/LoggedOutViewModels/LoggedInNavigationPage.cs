/*
 * Navigation container page tied to NavigationModel through Xamvvm's IBasePage; it only passes its
 * root page to the base.
 */
using Xamarin.Forms;
using Xamvvm;

namespace Capture.Mobile.ViewModels.LoggedOutViewModels
{
    public class LoggedInNavigationPage : NavigationPage, IBasePage<NavigationModel>
    {
        public LoggedInNavigationPage(Page child) : base(child)
        {
        }
    }
}
