/*
 * Code-behind for a build-time-compiled XAML page, typed on EditAccountPageModel through its
 * generic base page.
 */
using Capture.Mobile.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Capture.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditAccount : CaptureBasePage<EditAccountPageModel>
	{
		public EditAccount ()
		{
			// Creates the controls declared in the XAML, so it must run before they are touched.
			InitializeComponent ();
		}
	}
}
