/*
 * Backs the page for writing or editing one question of a message: the constructor puts a single
 * question into QuestionsList, and Init binds to the shared message store and builds the commands
 * the view calls. Init loads the message by its id, creating and dispatching it when the store has
 * none, then follows later store updates for that id into CurrentMessage. UpdateQuestion checks
 * the question's text and choices, dispatches the add event matching its type and closes the page
 * when the input is complete, while DeleteQuestion dispatches a removal and closes the page. The
 * commands exist only after Init has run, and ModelReady signals that point.
 */
using System;
using Capture.Common.Models;
using Capture.Mobile.Common;
using Capture.Mobile.Shared.Enums;
using Xamarin.Forms;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Linq;
using Capture.Mobile.ViewModels.Extensions;
using Capture.Mobile.Resx;
using System.Threading.Tasks;
using Xamvvm;
using Capture.Mobile.State.Messages;
using Capture.Mobile.State.Messages.Events;
using Capture.Mobile.Shared.ReadModels;
using WELVOTO.Mobile.Core.Extensions;

namespace Capture.Mobile.Views
{
    public class AddQuestionModel : CaptureBasePageModel
    {
        /// <summary>
        /// Id of the message the question belongs to, fixed at construction and used for the store
        /// lookup, the update filter and every dispatched event.
        /// </summary>
        private readonly Guid _messageId;
        /// <summary>
        /// Assigned only in Init and only when App.State is available; otherwise it stays null and
        /// the store subscription below is skipped.
        /// </summary>
        private MessageDetailStore _messageStore;
        /// <summary>
        /// Raised with a resource string when UpdateQuestion finds the question text, the number of
        /// choices or the choice texts incomplete.
        /// </summary>
        public event EventHandler<string> DisplayAlertRequest;
        Command addChoice;
        /// <summary>
        /// Set in Init; takes the question as its parameter and appends one empty option to it.
        /// </summary>
        public Command AddChoice
        {
            get { return addChoice; }
            set
            {
                if (Equals(addChoice, value))
                    return;
                addChoice = value;
                OnPropertyChanged();
            }
        }
        private ICommand updateQuestion;
        public ICommand UpdateQuestion
        {
            get { return updateQuestion; }
            set
            {
                if (Equals(updateQuestion, value))
                    return;
                updateQuestion = value;
                OnPropertyChanged();
            }
        }
        private ICommand deleteQuestion;
        public ICommand DeleteQuestion
        {
            get { return deleteQuestion; }
            set
            {
                if (Equals(deleteQuestion, value))
                    return;
                deleteQuestion = value;
                OnPropertyChanged();
            }
        }
        private ICommand sendMessage;
        public ICommand SendMessage
        {
            get
            {
                return sendMessage;
            }
            set
            {
                if (Equals(sendMessage, value))
                    return;
                sendMessage = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Raised with true at the end of Init, once AddChoice, UpdateQuestion and DeleteQuestion
        /// have been assigned.
        /// </summary>
        public event EventHandler<bool> ModelReady;
        private ICommand previewQuestion;
        public ICommand PreviewQuestion
        {
            get
            {
                return previewQuestion;
            }
            set
            {
                if (Equals(previewQuestion, value))
                    return;
                previewQuestion = value;
                OnPropertyChanged();
            }
        }
        private ObservableCollection<string> _choices;
        public ObservableCollection<string> Choices
        {
            get { return _choices; }
            set
            {
                if (Equals(_choices, value))
                    return;
                _choices = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Holds only the single question being edited; AddChoice replaces the whole collection
        /// instead of editing it, so bindings see a property change.
        /// </summary>
        private ObservableCollection<ObservableQuestion> _questionsList;
        public ObservableCollection<ObservableQuestion> QuestionsList
        {
            get { return _questionsList; }
            set
            {
                if (Equals(_questionsList, value))
                    return;
                _questionsList = value;
                OnPropertyChanged();
            }
        }
        private MessageDetail _currentMessage;
        /// <summary>
        /// Kept current by the store subscription set up in Init.
        /// </summary>
        public MessageDetail CurrentMessage { get => _currentMessage; set { if (Equals(_currentMessage, value)) return; _currentMessage = value; OnPropertyChanged(); } }

        /// <summary>
        /// Uses questioninfo when editing an existing question, otherwise a new question with a
        /// fresh id and the given type.
        /// </summary>
        public AddQuestionModel(Guid messageId, QuestionType questionType, ObservableQuestion questioninfo)
        {
            _messageId = messageId;
            var question = questioninfo ?? new ObservableQuestion
            {
                QuestionId = Guid.NewGuid(),
                QuestionType = questionType,
                Options = new ObservableCollection<ObservableOption>()
            };

            if (QuestionsList == null)
                QuestionsList = new ObservableCollection<ObservableQuestion>();
            else
                QuestionsList.Clear();
            QuestionsList.Add(question);
            // Only MultipleChoice and MultipleSelect questions that arrive without options are
            // seeded, with two empty options, the minimum UpdateQuestion accepts; other types keep
            // what they came with.
            if (question.Options == null || question.Options.Count == 0)
            {
                if (question.QuestionType == QuestionType.MultipleChoice || question.QuestionType == QuestionType.MultipleSelect)
                {
                    question.Options = new ObservableCollection<ObservableOption>
                    {
                        new ObservableOption { OptionId = Guid.NewGuid() },
                        new ObservableOption { OptionId = Guid.NewGuid() },
                    };
                }
            }
        }
        internal override async Task Init()
        {
            // The store comes from the static App.State, so nothing is bound when the running
            // application is not an App or has no state.
            if (Xamarin.Forms.Application.Current is App app)
            {
                var appState = App.State;
                if (appState != null)
                {
                    _messageStore = appState.Messages;
                    CurrentMessage = _messageStore.GetItem(_messageId);
                    if (CurrentMessage is null)
                    {
                        CurrentMessage = new MessageDetail() { Id = _messageId, DateCreated = DateTime.Now };
                        // A missing message is created locally and dispatched off the UI thread;
                        // awaiting it means the dispatch call has returned before the subscription
                        // below starts.
                        await Task.Run(() => { _messageStore.Dispatch(new MessageCreated(CurrentMessage, true)); });
                    }
                }

                // Only updates for this message id are taken, and null values are ignored so
                // CurrentMessage keeps its last value.
                _messageStore?.ObserveWhere(x => x.Id == _messageId).Subscribe((x) =>
                {
                    if (x != null)
                    {
                        CurrentMessage = x;
                    }
                });
            }


            // This local is shared by the AddChoice and UpdateQuestion closures, and each
            // overwrites it with its own parameter before using it.
            var question = QuestionsList.FirstOrDefault();
            AddChoice = new Command((param) =>
            {
                // Example: a question with two options leaves with three, and QuestionsList
                // becomes a new collection holding only that question.
                question = (ObservableQuestion)param;
                if (question.Options == null || question.Options.Count == 0)
                {
                    question.Options = new ObservableCollection<ObservableOption>();
                }
                question.Options.Add(new ObservableOption { OptionId = Guid.NewGuid() });

                var listOfQuestions = new ObservableCollection<ObservableQuestion>();
                listOfQuestions.Add(question);
                QuestionsList = listOfQuestions;
            });

            // The bound question is copied into the model for its type and checked; it is
            // dispatched as that type's add event for this message only when it has text and, for
            // choice types, at least two options after GetOptionModels.
            UpdateQuestion = new BaseCommand(async (param) =>
            {
                question = (ObservableQuestion)param;
                if (question.QuestionType == QuestionType.Freeform)
                {
                    var questionFf = new Question_Freeform
                    {
                        QuestionId = question.QuestionId,
                        QuestionType = question.QuestionType,
                        QuestionText = question.QuestionText
                    };

                    if (string.IsNullOrEmpty(questionFf.QuestionText))
                        DisplayAlertRequest?.Invoke(this, AppResources.EnterQuestionText);
                    else
                        await Task.Run(() =>
                        {
                            _messageStore.Dispatch(new FreeformQuestionAdded(_messageId, questionFf));
                        });

                }
                else if (question.QuestionType == QuestionType.MultipleChoice)
                {
                    var questionmc = new Question_MultipleChoice
                    {
                        QuestionId = question.QuestionId,
                        QuestionType = question.QuestionType,
                        QuestionText = question.QuestionText,
                        Options = question.Options.GetOptionModels()
                    };

                    // Checks run in order, so a missing question text is reported before too few
                    // choices.
                    if (string.IsNullOrEmpty(questionmc.QuestionText))
                        DisplayAlertRequest?.Invoke(this, AppResources.EnterQuestionText);
                    else if (questionmc.Options.Count < 2)
                        DisplayAlertRequest?.Invoke(this, AppResources.EnterChoices);
                    else
                    {
                        await Task.Run(() =>
                        {
                            _messageStore.Dispatch(new MultipleChoiceQuestionAdded(_messageId, questionmc));
                        });
                    }
                }
                else if (question.QuestionType == QuestionType.MultipleSelect)
                {
                    var questionms = new Question_MultipleSelect
                    {
                        QuestionId = question.QuestionId,
                        QuestionType = question.QuestionType,
                        QuestionText = question.QuestionText,
                        Options = question.Options.GetOptionModels()
                    };

                    if (string.IsNullOrEmpty(questionms.QuestionText))
                        DisplayAlertRequest?.Invoke(this, AppResources.EnterQuestionText);
                    else if (questionms.Options.Count < 2)
                        DisplayAlertRequest?.Invoke(this, AppResources.EnterChoices);
                    else
                    {
                        await Task.Run(() =>
                        {
                            _messageStore.Dispatch(new MultipleSelectQuestionAdded(_messageId, questionms));
                        });
                    }
                }
                else if (question.QuestionType == QuestionType.YesNo)
                {
                    var questionyn = new Question_YesNo
                    {
                        QuestionId = question.QuestionId,
                        QuestionType = question.QuestionType,
                        QuestionText = question.QuestionText
                    };

                    if (string.IsNullOrEmpty(questionyn.QuestionText))
                        DisplayAlertRequest?.Invoke(this, AppResources.EnterQuestionText);
                    else
                    {
                        await Task.Run(() => { _messageStore.Dispatch(new YesNoQuestionAdded(_messageId, questionyn)); });
                    }
                }
                else if (question.QuestionType == QuestionType.Numeric)
                {
                    // Minimum and maximum are copied as they are; only the question text is
                    // checked for numeric questions.
                    var questionn = new Question_Numeric
                    {
                        QuestionId = question.QuestionId,
                        QuestionType = question.QuestionType,
                        QuestionText = question.QuestionText,
                        MinimumValue = question.MinimumValue,
                        MaximumValue = question.MaximumValue
                    };

                    if (string.IsNullOrEmpty(questionn.QuestionText))
                        DisplayAlertRequest?.Invoke(this, AppResources.EnterQuestionText);
                    else
                    {
                        await Task.Run(() => { _messageStore.Dispatch(new NumericQuestionAdded(_messageId, questionn)); });
                    }
                }

                // Closing is decided on the bound question after any dispatch above: a question
                // with text closes the page, except a choice type with fewer than two options,
                // which stays open, or with any option whose text is empty, which raises
                // EnterOptionsText instead.
                if (!string.IsNullOrEmpty(question.QuestionText))
                {
                    if (question.QuestionType == QuestionType.MultipleSelect ||
                        question.QuestionType == QuestionType.MultipleChoice)
                    {
                        if (question.Options.Count >= 2)
                        {
                            if (question.Options.Where(o => string.IsNullOrEmpty(o.OptionText))
                                .Select(o => o.OptionText)
                                .Any())
                                DisplayAlertRequest?.Invoke(this, AppResources.EnterOptionsText);
                            else
                            {
                                await this.PopPageAsync();
                            }
                        }
                    }
                    else
                    {
                        await this.PopPageAsync();
                    }
                }
                // Sent after every tap, whether or not the question was saved or the page closed.
                Utils.SendDataToAmplitude("AddQuestionPage_UpdateQuestion_Click");
            });

            // Removes the question only when it is in QuestionsList, matched by QuestionId; a null
            // parameter or unknown question does nothing but the analytics call.
            DeleteQuestion = new Command(async (param) =>
            {
                if (param != null && QuestionsList != null && QuestionsList.Any())
                {
                    var questionInfo = (ObservableQuestion)param;
                    var containsField = QuestionsList.Any(q => q.QuestionId == questionInfo.QuestionId);
                    if (containsField)
                    {
                        // Awaiting the dispatch before popping keeps the removal ahead of the page
                        // closing.
                        await Task.Run(() => { _messageStore.Dispatch(new QuestionRemoved(_messageId, questionInfo.QuestionId)); });
                        await this.PopPageAsync();
                    }
                }
                Utils.SendDataToAmplitude("AddQuestionPage_DeleteQuestion_Click");
            });

            // Raised before base.Init runs.
            ModelReady?.Invoke(this, true);

            await base.Init();
        }

    }
}
