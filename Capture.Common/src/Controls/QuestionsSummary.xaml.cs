/*
 * Switches a view between an editable mode and a summary mode, raising change notifications for
 * both properties so anything bound to them updates together.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Capture.Common.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionsSummary : ContentView
    {
        public bool Editable
        {
            get => _editable;
            set
            {
                if (_editable == value)
                {
                    return;
                }

                _editable = value;
                // DisplaySummary has no field of its own and is computed from Editable, so its
                // change is announced here.
                OnPropertyChanged("DisplaySummary");
                OnPropertyChanged("Editable");
            }
        }

        public bool DisplaySummary => !Editable;

        /// <summary>
        /// Starts editable, so DisplaySummary is initially false.
        /// </summary>
        bool _editable = true;

        public QuestionsSummary()
        {
        InitializeComponent();
            
        }
    }
}
