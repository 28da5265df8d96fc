/*
 * Page code-behind whose layout comes from compiled XAML, typed to DiagnosticPageModel through its
 * base page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Capture.Mobile.Common;

namespace Capture.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Diagnostic : CaptureBasePage<DiagnosticPageModel>
	{
		public Diagnostic ()
		{
			// Builds the controls declared in the XAML; without this call the page shows none of
			// them.
			InitializeComponent ();
		}
	}
}
