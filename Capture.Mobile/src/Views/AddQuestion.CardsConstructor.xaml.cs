/*
 * Constructs the AddQuestion page by loading its compiled XAML layout.
 */
using Capture.Mobile.Common;
using Xamarin.Forms.Xaml;

namespace Capture.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddQuestion : CaptureBasePage<AddQuestionModel>
    {
        public AddQuestion()
        {
            // Named XAML elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
