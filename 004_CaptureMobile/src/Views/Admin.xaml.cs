using Capture.Mobile.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Capture.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Admin : CaptureBasePage<AdminPageModel>
    {
        /// <summary>
        /// The page model type comes from the CaptureBasePage type argument.
        /// </summary>
        public Admin()
        {
            InitializeComponent();
        }
    }
}
