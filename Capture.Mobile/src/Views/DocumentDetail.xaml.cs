/*
 * Code-behind for a compiled-XAML page whose generic base page takes DocumentDetailModel.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Capture.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentDetail : Capture.Mobile.Common.CaptureBasePage<DocumentDetailModel>
    {
        public DocumentDetail()
        {
            // Builds the XAML-declared elements, which stay unset until this runs.
            InitializeComponent();
        }
    }
}
