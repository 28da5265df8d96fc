/*
 * Reusable Xamarin.Forms view whose layout comes entirely from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Capture.Common.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreatePhotoBookOderView : ContentView
    {
        public CreatePhotoBookOderView()
        {
            // Builds the XAML-declared children; generated named-element fields stay null until
            // this runs.
            InitializeComponent();
        }
    }
}
