/*
 * Code-behind for a compiled XAML page tied through its base class to TaskInfoPageModel.
 */
using Capture.Mobile.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Capture.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TaskInfo : CaptureBasePage<TaskInfoPageModel>
    {
        public TaskInfo()
        {
            // Builds the controls declared in this page's XAML; they are null until it runs.
            InitializeComponent();
        }
    }
}
