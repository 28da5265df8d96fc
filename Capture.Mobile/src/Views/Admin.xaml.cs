/*
 * Code-behind for the admin page, bound to AdminPageModel.
 */
using Capture.Mobile.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamvvm;

namespace Capture.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Admin : CaptureBasePage<AdminPageModel>
    {
        public Admin()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Any tapped list item triggers the PIN reset for all employees.
        /// </summary>
        async void ResetPins(object sender, ItemTappedEventArgs e) => await this.GetPageModel().ResetPins();
    }
}
