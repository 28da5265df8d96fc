/*
 * Stateless Xamvvm page model with an empty constructor and no bindable members.
 */
using Xamarin.Forms;
using Xamvvm;

namespace Capture.Mobile.ViewModels
{
    public class MessagingAppModel : BasePageModel
    {
        public MessagingAppModel()
        {
            
        }
    }
}
