/*
 * Compiled XAML page bound through its base class to SelectRoomModel; the constructor only loads
 * the layout.
 */
namespace Capture.Mobile.Views.Attendance
{
    using Capture.Mobile.Common;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectRoom : CaptureBasePage<SelectRoomModel>
    {
        public SelectRoom()
        {
            InitializeComponent();
        }
    }
}
