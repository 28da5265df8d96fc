using Xamvvm;

namespace Capture.Mobile.ViewModels.LoggedOutViewModels
{

    /// <summary>
    /// Skelton Page for Login page
    /// </summary>
    public class LoggedOutNavigationModel : BasePageModel
    {
    }

}
