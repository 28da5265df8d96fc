/*
 * Code-behind for a reusable content view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Capture.Common.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderSummaryControl : ContentView
    {
        public OrderSummaryControl()
        {
            // Builds the XAML-defined child elements; without this call the view shows nothing.
            InitializeComponent();
        }
    }
}
