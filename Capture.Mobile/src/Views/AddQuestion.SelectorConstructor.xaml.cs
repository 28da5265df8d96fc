/*
 * Gives the AddQuestion page, typed on AddQuestionModel, its parameterless constructor that loads
 * its build-time compiled XAML.
 */
using Capture.Mobile.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamvvm;

namespace Capture.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddQuestion : CaptureBasePage<AddQuestionModel>
    {


        public AddQuestion()
        {
            // Builds the XAML-declared elements; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
