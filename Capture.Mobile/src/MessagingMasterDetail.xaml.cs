/*
 * Code-behind for a XAML-compiled page tied to MessagingViewModel through CaptureBasePage, which
 * builds its view tree on construction and runs the base appearing logic when shown.
 */
using Capture.Common.ValueConverters;
using Capture.Mobile.Common;
using Capture.Mobile.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamvvm;
using Capture.Mobile.Extensions;

namespace Capture.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagingMasterDetail : CaptureBasePage<MessagingViewModel>
    {
		public MessagingMasterDetail()
		{
			// Builds the compiled XAML elements, so they exist only after this call.
			InitializeComponent();
        }       

        protected override void OnAppearing()
        {          
            var vm = this.GetPageModel();
            base.OnAppearing();            
        }
    }
}
