/*
 * Page model whose navigation overrides only call the base class, so popping behaves exactly as in
 * BasePageModel.
 */
using Xamvvm;

namespace Capture.Mobile.ViewModels.LoggedOutViewModels
{
    public class MessagingNavigationModel : BasePageModel
    {
        public override void NavigationPopped()
        {
            base.NavigationPopped();
        }

        public override bool NavigationCanPop()
        {
            return base.NavigationCanPop();
        }
    }
}
