using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Capture.Mobile.Shared.ReadModels;

namespace Capture.Common.Models
{
    /// <summary>
    /// A question option as a list row binds to it: the option, whether it is selected, whether the
    /// user may answer, and the command a selection change runs. Selected and EnableUserToAnswer
    /// notify on a real change only.
    /// </summary>
    public class ObservableOption : QuestionOptionModel, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool selected;
        public bool Selected {
            get { return selected; }
            set {
                if (selected == value) return;
                selected = value;
                OnPropertyChanged();
            }
        }

        private bool enableUserToAnswer;
        public bool EnableUserToAnswer {
            get { return enableUserToAnswer; }
            set {
                if (enableUserToAnswer == value) return;
                enableUserToAnswer = value;
                OnPropertyChanged();
            }
        }

        private ICommand optionSelectionChanged;
        public ICommand OptionSelectionChanged {
            get { return optionSelectionChanged; }
            set {
                if (Equals(optionSelectionChanged, value)) return;
                optionSelectionChanged = value;
                OnPropertyChanged();
            }
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
