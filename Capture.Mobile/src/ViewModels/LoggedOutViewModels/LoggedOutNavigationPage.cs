/*
 * Navigation container for LoggedOutNavigationModel; it passes the root page to the base and sets
 * the navigation bar to a fixed hex background colour with white text.
 */
using Xamarin.Forms;
using Xamvvm;

namespace Capture.Mobile.ViewModels.LoggedOutViewModels
{
    /// <summary>
    /// Page to host the viewModels
    /// </summary>
    public class LoggedOutNavigationPage : NavigationPage,IBasePage<LoggedOutNavigationModel>
    {
        public LoggedOutNavigationPage(Page child) : base(child)
        {
            this.BarBackgroundColor = global::Xamarin.Forms.Color.FromHex("#0196ff");
            this.BarTextColor = global::Xamarin.Forms.Color.White;
        }
    }
}
