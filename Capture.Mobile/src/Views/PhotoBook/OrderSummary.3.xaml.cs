using Capture.Common.Controls;
using Capture.Mobile.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Capture.Mobile.Extensions;

namespace Capture.Mobile.Views.PhotoBook
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderSummary : CaptureBasePage<OrderSummaryModel>
    {
    }
}
