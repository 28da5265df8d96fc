/*
 * Builds the page from its compiled XAML and makes the curriculum picker drop focus whenever it
 * reports losing it.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace Capture.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateObservation
    {
        public CreateObservation()
        {
            // Creates the XAML-named controls; CurriculumPicker is unset until this runs.
            InitializeComponent();
        }

        private void CurriculumPicker_OnUnfocused(object sender, FocusEventArgs e)
        {
            CurriculumPicker.Unfocus();
        }
    }
}
