/*
 * Holds one question's state for Xamarin.Forms binding. It covers the answer fields for free-form,
 * numeric, yes/no and multiple-choice questions, the response summaries, and ICommand hooks that
 * outside code assigns. Each setter raises PropertyChanged only when the stored value actually
 * changes. Choosing a multiple-choice option sets the Selected flag on every option and then runs
 * MultipleChoiceSelectionChanged. Assigning MultiSelectSelectionChanged rewires each option's own
 * OptionSelectionChanged so it calls this command. For that reason Options must already be filled
 * when that command is assigned.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using System.Windows.Input;
using Xamarin.Forms;

namespace Capture.Common.Models
{
    /// <summary>
    /// Implements IQuestion and INotifyPropertyChanged. Assigning a value equal to the stored one
    /// returns early and raises no event.
    /// </summary>
    public class ObservableQuestion : IQuestion, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private Guid qid;
        public Guid QuestionId {
            get { return qid; }
            set {
                if (qid == value) return;
                qid = value;
                OnPropertyChanged();
            }
        }
        private QuestionType qType;
        public QuestionType QuestionType {
            get { return qType; }
            set {
                if (qType == value) return;
                qType = value;
                OnPropertyChanged();
            }
        }
        private string qText;
        public string QuestionText {
            get { return qText; }
            set {
                // The comparison is ordinal, so it is case-sensitive: "Yes" replaced by "yes"
                // raises the event, while null replaced by null does not.
                if (string.Equals(qText, value, StringComparison.Ordinal)) return;
                qText = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Options starts as an empty collection, while the other collections start null. The
        /// setter still accepts null, which is why both selection setters check for it.
        /// </summary>
        private ObservableCollection<ObservableOption> options = new ObservableCollection<ObservableOption>();
        public ObservableCollection<ObservableOption> Options {
            get { return options; }
            set {
                // ObservableCollection does not override Equals, so this is a reference check. A
                // different instance with the same items still notifies, while adding or removing
                // items raises only the collection's own events.
                if (Equals(options, value)) return;
                options = value;
                OnPropertyChanged();
            }
        }
        private string freeformAnswer;
        public string FreeformAnswer {
            get { return freeformAnswer; }
            set {
                if (string.Equals(freeformAnswer, value, StringComparison.Ordinal)) return;
                freeformAnswer = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// The numeric answer is kept as text, while the bounds below are ints. Nothing in this
        /// class parses it or checks it against MinimumValue or MaximumValue.
        /// </summary>
        private string numericAnswer;
        public string NumericAnswer {
            get { return numericAnswer; }
            set {
                if (string.Equals(numericAnswer, value, StringComparison.Ordinal)) return;
                numericAnswer = value;
                OnPropertyChanged();
            }
        }
        private int minValue;
        public int MinimumValue {
            get { return minValue; }
            set {
                if (minValue == value) return;
                minValue = value;
                OnPropertyChanged();
            }
        }
        private int maxValue;
        public int MaximumValue {
            get { return maxValue; }
            set {
                if (maxValue == value) return;
                maxValue = value;
                OnPropertyChanged();
            }
        }
        private ObservableCollection<string> numericOptions;
        public ObservableCollection<string> NumericOptions {
            get { return numericOptions; }
            set {
                if (Equals(numericOptions, value)) return;
                numericOptions = value;
                OnPropertyChanged();
            }
        }
        private Boolean yesNoAnswer;
        public Boolean YesNoAnswer {
            get { return yesNoAnswer; }
            set {
                if (yesNoAnswer == value) return;
                yesNoAnswer = value;
                OnPropertyChanged();
            }
        }
        private bool displaySummary;
        public bool DisplaySummary {
            get { return displaySummary; }
            set {
                if (displaySummary == value) return;
                displaySummary = value;
                OnPropertyChanged();
            }
        }
        private bool enableUserTransactionToAnswer;
        public bool EnableUserToAnswer {
            get { return enableUserTransactionToAnswer; }
            set {
                if (enableUserTransactionToAnswer == value) return;
                enableUserTransactionToAnswer = value;
                OnPropertyChanged();
            }
        }
        private bool isYesNoAnswered;
        public bool IsYesNoAnswered {
            get { return isYesNoAnswered; }
            set {
                if (isYesNoAnswered == value) return;
                isYesNoAnswered = value;
                OnPropertyChanged();
            }
        }

        private string yesNoAnswerText;
        public string YesNoAnswerText {
            get { return yesNoAnswerText; }
            set {
                if (string.Equals(yesNoAnswerText, value, StringComparison.Ordinal)) return;
                yesNoAnswerText = value;
                OnPropertyChanged();
            }
        }

        private ObservableOption _observableOption;
        public ObservableOption MultipleChoiceSelectedOption
        {
            get { return _observableOption; }
            set
            {
                // The value may be null; the null-conditional access in the loop keeps that from
                // throwing.
                if (Object.Equals(_observableOption, value)) return;
                _observableOption = value;
                // PropertyChanged fires before the options' Selected flags are updated and before
                // the command runs. Handlers of this event therefore still see the previous flags.
                OnPropertyChanged();
                if (this.Options != null)
                {
                    // For example, with options A, B and C, selecting B sets B.Selected to true
                    // and A and C to false. Each assignment raises the option's own change
                    // notification.
                    foreach (var option in Options)
                    {
                        //Trigger the onpropertychanged event on all options since we want to set that the current option is the selected option. 
                        option.Selected = option.OptionId == _observableOption?.OptionId;
                    }
                }
               
                // This runs even when Options is null, and it receives the newly selected option,
                // which may be null.
                MultipleChoiceSelectionChanged?.Execute(value);
            }
        }

        /// <summary>
        /// The summary collections start null and are filled only by whoever assigns them.
        /// </summary>
        private ObservableCollection<MultipleChoiceResponseSummary> multipleChoiceResponseSummaries;
        public ObservableCollection<MultipleChoiceResponseSummary> MultipleChoiceResponseSummaries {
            get { return multipleChoiceResponseSummaries; }
            set {
                if (Equals(multipleChoiceResponseSummaries, value)) return;
                multipleChoiceResponseSummaries = value;
                OnPropertyChanged();
            }
        }

        private ObservableCollection<MultipleSelectResponseSummary> multipleSelectResponseSummaries;
        public ObservableCollection<MultipleSelectResponseSummary> MultipleSelectResponseSummaries
        {
            get { return multipleSelectResponseSummaries; }
            set
            {
                if (Equals(multipleSelectResponseSummaries, value)) return;
                multipleSelectResponseSummaries = value;
                OnPropertyChanged();
            }
        }

        private ObservableCollection<NumericResponseSummary> numericResponseSummaries;
        public ObservableCollection<NumericResponseSummary> NumericResponseSummaries
        {
            get { return numericResponseSummaries; }
            set
            {
                if (Equals(numericResponseSummaries, value)) return;
                numericResponseSummaries = value;
                OnPropertyChanged();
            }
        }

        private ObservableCollection<QuestionResponse_Freeform> freeFormResponseSummaries;
        public ObservableCollection<QuestionResponse_Freeform> FreeFormResponseSummaries
        {
            get { return freeFormResponseSummaries; }
            set
            {
                if (Equals(freeFormResponseSummaries, value)) return;
                freeFormResponseSummaries = value;
                OnPropertyChanged();
            }
        }

        private YesOrNoResponse yesOrNoResponse;
        public YesOrNoResponse YesOrNoResponseSummary
        {
            get
            {
                return yesOrNoResponse;
            }
            set
            {
                if (Equals(yesOrNoResponse, value)) return;
                yesOrNoResponse = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The answer commands are only stored here. Of all the commands, this class itself invokes
        /// only the two selection-changed ones.
        /// </summary>
        private ICommand _yesNoQuestionAnswered;

        public ICommand YesNoQuestionAnswered
        {
            get
            {
                return _yesNoQuestionAnswered;
            }
            set
            {
                if (object.Equals(_yesNoQuestionAnswered, value)) return;
                _yesNoQuestionAnswered = value;
                OnPropertyChanged();
            }
        }

        private ICommand _freeformQuestionAnswered;

        public ICommand FreeformQuestionAnswered
        {
            get
            {
                return _freeformQuestionAnswered;
            }
            set
            {
                if (object.Equals(_freeformQuestionAnswered, value)) return;
                _freeformQuestionAnswered = value;
                OnPropertyChanged();
            }
        }

        private ICommand _numericQuestionAnswered;

        public ICommand NumericQuestionAnswered
        {
            get
            {
                return _numericQuestionAnswered;
            }
            set
            {
                if (object.Equals(_numericQuestionAnswered, value)) return;
                _numericQuestionAnswered = value;
                OnPropertyChanged();
            }
        }


        private ICommand _multipleChoiceSelectionChanged;

        public ICommand MultipleChoiceSelectionChanged
        {
            get
            {
                return _multipleChoiceSelectionChanged;
            }
            set
            {
                if (object.Equals(_multipleChoiceSelectionChanged, value)) return;
                _multipleChoiceSelectionChanged = value;
                OnPropertyChanged();
            }
        }

        private ICommand _multiSelectSelectionChanged;

        public ICommand MultiSelectSelectionChanged
        {
            get
            {
                return _multiSelectSelectionChanged;
            }
            set
            {
                // Returning early on an equal command means reassigning the same instance does not
                // rewire the options.
                if (object.Equals(_multiSelectSelectionChanged, value)) return;

                //Wrap the options change to call the question multiselectoptionselectionchanged command
                if (this.Options != null && this.Options.Any())
                {
                    // Only options present at this moment are wired, and any
                    // OptionSelectionChanged they already had is replaced. Options added later, or
                    // a collection assigned to Options afterwards, keep their own commands.
                    foreach (var option in Options)
                    {
                        option.OptionSelectionChanged = new Command(param =>
                        {
                            // The lambda reads the field and Options when it runs, not when it is
                            // created. It therefore uses whatever command is current and passes a
                            // snapshot list of the current options; the parameter is ignored.
                            _multiSelectSelectionChanged?.Execute(Options.ToList());
                        });
                    }
                }
               
                // Storing the field after wiring is harmless, because the wrappers read it only
                // when they execute.
                _multiSelectSelectionChanged = value;
                OnPropertyChanged();
            }
        }



        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters call this without
        /// arguments.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the delegate to a local means an unsubscribe between the null check and the
            // call cannot make the call fail.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
