/*
 * A reusable Xamarin.Forms view whose layout and content come entirely from its compiled XAML
 * markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Capture.Mobile.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DiaryComponent : ContentView
    {
        public DiaryComponent()
        {
            InitializeComponent();
        }
    }
}
