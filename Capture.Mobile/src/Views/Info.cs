/*
 * XAML-compiled page deriving from CaptureBasePage, typed with InfoPageModel.
 */
using Xamarin.Forms.Xaml;

namespace Capture.Mobile.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Info : Common.CaptureBasePage<InfoPageModel> {
        public Info() {
            // Builds the controls declared in this page's XAML.
            InitializeComponent();
        }
    }
}
