/*
 * Xamarin.Forms page whose compiled XAML layout sits on the shared capture base page typed to
 * Documents.
 */
using Capture.Mobile.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Capture.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentsView : Common.CaptureBasePage<Documents>
    {
        public DocumentsView()
        {
            // Builds the XAML-declared controls; skipping this leaves the page empty.
            InitializeComponent();
        }
    }
}
