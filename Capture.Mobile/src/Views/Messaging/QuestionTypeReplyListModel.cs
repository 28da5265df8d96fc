/*
 * Summarises the replies to a message's question set for display and shows who gave each answer.
 * Init synchronises the message store, builds each question's summaries with GetResponsesList
 * according to its question type, and only then publishes the list. It then creates four commands.
 * Each command passes a list of responder and member id pairs to PopulateUsers, which looks up
 * names in App.State and shows them in an alert. If the application or App.State is missing,
 * nothing is loaded and the commands stay null, but base.Init still runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Capture.Mobile.Common;
using System.Windows.Input;
using Capture.Mobile.Resx;
using Capture.Mobile.Shared.ReadModels;
using Xamvvm;
using Capture.Mobile.State.Messages;
using WELVOTO.Mobile.Core.State;
using Capture.Mobile.Shared.Enums;
using Capture.Common.Models;
using Capture.Mobile.ViewModels.Extensions;

namespace Capture.Mobile.Views.Messaging
{
    /// <summary>
    /// Message page reply notification page model.
    /// </summary>
    public class QuestionTypeReplyListModel : CaptureBasePageModel
    {
        /// <summary>
        /// Taken from App.State.Messages during Init and used only there, to synchronise before the
        /// summaries are built.
        /// </summary>
        private MessageDetailStore _messageStore;
        private bool loading;
        private ObservableCollection<ObservableQuestion> questionsList;
        private ICommand displayMultipleChoiceResponseUsers;
        private ICommand displayMultipleSelectResponseUsers;
        private ICommand displayYesResponseUsers;
        private ICommand displayNoResponseUsers;
        /// <summary>
        /// The message whose questions and responses are summarised. It is fixed by the constructor
        /// and may be null, which Init checks through Questionset before any summary is built.
        /// </summary>
        private readonly MessageDetail _message;

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref=" QuestionTypeReplyListModel"/> is loading.
        /// </summary>
        /// <value><c>true</c> if is loading; otherwise, <c>false</c>.</value>
        public bool Loading
        {
            get => loading;
            set
            {
                // The equality check skips the change notification when the value is unchanged, so
                // bound views are not refreshed needlessly; the other properties here follow the
                // same pattern.
                if(Equals(loading, value))
                {
                    return;
                }

                loading = value;
                OnPropertyChanged(nameof(Loading));
            }
        }

        /// <summary>
        /// Gets or sets the questions list.
        /// </summary>
        /// <value>The questions list.</value>
        public ObservableCollection<ObservableQuestion> QuestionsList
        {
            get => questionsList;
            set
            {
                if(Equals(questionsList, value))
                {
                    return;
                }

                questionsList = value;
                OnPropertyChanged(nameof(QuestionsList));
            }
        }

        /// <summary>
        /// All four display commands run PopulateUsers. Their parameter must be a
        /// List&lt;KeyValuePair&lt;Guid, List&lt;Guid&gt;&gt;&gt; or null, since any other type
        /// makes the cast in the command throw.
        /// </summary>
        public ICommand DisplayMultipleChoiceResponseUsers
        {
            get => displayMultipleChoiceResponseUsers;
            set
            {
                if(Equals(displayMultipleChoiceResponseUsers, value))
                {
                    return;
                }

                displayMultipleChoiceResponseUsers = value;
                OnPropertyChanged(nameof(DisplayMultipleChoiceResponseUsers));
            }
        }

        public ICommand DisplayMultipleSelectResponseUsers
        {
            get => displayMultipleSelectResponseUsers;
            set
            {
                if(Equals(displayMultipleSelectResponseUsers, value))
                {
                    return;
                }

                displayMultipleSelectResponseUsers = value;
                OnPropertyChanged(nameof(DisplayMultipleSelectResponseUsers));
            }
        }

        public ICommand DisplayYesResponseUsers
        {
            get => displayYesResponseUsers;
            set
            {
                if(Equals(displayYesResponseUsers, value))
                {
                    return;
                }

                displayYesResponseUsers = value;
                OnPropertyChanged(nameof(DisplayYesResponseUsers));
            }
        }

        public ICommand DisplayNoResponseUsers
        {
            get => displayNoResponseUsers;
            set
            {
                if(Equals(displayNoResponseUsers, value))
                {
                    return;
                }

                displayNoResponseUsers = value;
                OnPropertyChanged(nameof(DisplayNoResponseUsers));
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref=" QuestionTypeReplyListModel"/> class.
        /// </summary>
        public QuestionTypeReplyListModel(MessageDetail message)
        {
            _message = message;
            // Starting with an empty collection gives bindings a non-null list before Init
            // replaces it.
            QuestionsList = new ObservableCollection<ObservableQuestion>();
        }

        /// <summary>
        /// Init this instance for the context.
        /// </summary>
        internal override async Task Init()
        {
            if((App)Xamarin.Forms.Application.Current != null)
            {
                var appState = App.State;
                if(appState != null)
                {
                    // Loading stays true through the synchronisation and the summary building, and
                    // is cleared only once the new list has been assigned.
                    Loading = true;
                    _messageStore = appState.Messages;
                    await _messageStore.SynchroniseAll();
                    if(_message?.Questionset != null)
                    {
                        // The responses are summed up before the list is shown, as the summaries
                        // are read once when their views are bound. Assigning a new collection,
                        // rather than filling the old one, raises QuestionsList change notification
                        // once.
                        var questions = _message.GetObservableQuestions();
                        foreach(var question in questions)
                        {
                            GetResponsesList(question);
                        }
                        QuestionsList = new ObservableCollection<ObservableQuestion>(questions);
                    }
                    Loading = false;
                    // The commands are created only after the list is published; each one simply
                    // casts its parameter and hands it on.
                    DisplayMultipleChoiceResponseUsers = new BaseCommand((param) =>
                    {
                        PopulateUsers((List<KeyValuePair<Guid, List<Guid>>>) param);
                    });
                    DisplayMultipleSelectResponseUsers = new BaseCommand((param) =>
                    {
                        PopulateUsers((List<KeyValuePair<Guid, List<Guid>>>) param);
                    });
                    DisplayYesResponseUsers = new BaseCommand((param) =>
                    {
                        PopulateUsers((List<KeyValuePair<Guid, List<Guid>>>) param);
                    });
                    DisplayNoResponseUsers = new BaseCommand((param) =>
                    {
                        PopulateUsers((List<KeyValuePair<Guid, List<Guid>>>) param);
                    });
                }
            }

            await base.Init();
        }

        /// <summary>
        /// Fills the summary property that matches the question's type, using the message's
        /// response lists filtered by the question's QuestionId. A type with no case here leaves
        /// the question unchanged.
        /// </summary>
        private void GetResponsesList(ObservableQuestion question)
        {
            switch(question.QuestionType)
            {
                case QuestionType.Freeform:
                    // Free-form questions always end with a non-null collection, even when there
                    // are no responses, so the view has something to bind to.
                    if(question.FreeFormResponseSummaries == null)
                    {
                        question.FreeFormResponseSummaries = new ObservableCollection<QuestionResponse_Freeform>();
                    }
                    if(_message.Responses_Freeform != null && _message.Responses_Freeform.Count > 0)
                    {
                        // The collection is replaced with the free-text responses for this question.
                        question.FreeFormResponseSummaries = new ObservableCollection<QuestionResponse_Freeform>(_message.Responses_Freeform.Where(x => x.QuestionId == question.QuestionId));
                    }
                    break;
                case QuestionType.MultipleChoice:
                    // The options come from the matching question in the question set. If none is
                    // found, the multiple-choice summaries are left as they were. For each option,
                    // Users collects the responses whose ResponseId equals that OptionId. For
                    // example, two replies choosing A and one choosing B give A two pairs and B
                    // one. A null Responses_MultipleChoice makes Users null, because the ?. skips
                    // the whole chain, including ToList.
                    var multipleChoicelist = _message?.Questionset?.MultipleChoiceQuestions?.FirstOrDefault(x => x.QuestionId == question.QuestionId)?.Options;
                    if(multipleChoicelist != null)
                    {
                        var multipleChoice = new List<MultipleChoiceResponseSummary>();
                        foreach(var questionOptionModel in multipleChoicelist)
                        {
                            multipleChoice.Add(new MultipleChoiceResponseSummary
                            {
                                OptionId = questionOptionModel.OptionId,
                                OptionText = questionOptionModel.OptionText,
                                Users = _message.Responses_MultipleChoice
                                               ?.Where(x => x.QuestionId == question.QuestionId && x.ResponseId == questionOptionModel.OptionId)
                                               .Select(x => new KeyValuePair<Guid, List<Guid>>(x.UserId, x.Members)).ToList()
                            });
                        }
                        question.MultipleChoiceResponseSummaries = new ObservableCollection<MultipleChoiceResponseSummary>(multipleChoice);
                    }
                    break;
                case QuestionType.MultipleSelect:
                    // A multiple-select response counts under every option its Responses list
                    // contains. A reply holding options A and C therefore appears in both A's
                    // Users and C's Users. As with multiple choice, a null response list leaves
                    // Users null.
                    var multipleSelectlist = _message.Questionset?.MultipleSelectQuestions?.FirstOrDefault(x => x.QuestionId == question.QuestionId)?.Options;
                    if(multipleSelectlist != null)
                    {
                        var multipleSelect = new List<MultipleSelectResponseSummary>();
                        foreach(var questionOptionModel in multipleSelectlist)
                        {
                            multipleSelect.Add(new MultipleSelectResponseSummary
                            {
                                OptionId = questionOptionModel.OptionId,
                                OptionText = questionOptionModel.OptionText,
                                Users = _message.Responses_MultipleSelect?.Where(x => x.QuestionId == question.QuestionId && x.Responses.Contains(questionOptionModel.OptionId)).Select(x => new KeyValuePair<Guid, List<Guid>>(x.UserId, x.Members)).ToList()
                            });
                        }
                        question.MultipleSelectResponseSummaries = new ObservableCollection<MultipleSelectResponseSummary>(multipleSelect);
                    }
                    break;
                case QuestionType.YesNo:
                    // The summary object is recreated on every call, so values from an earlier
                    // call are not carried over.
                    question.YesOrNoResponseSummary = new YesOrNoResponse();
                    if(_message.Responses_YesNo != null && _message.Responses_YesNo.Count > 0)
                    {
                        // These counts are taken over the yes/no responses for this question id.
                        question.YesOrNoResponseSummary.YesCount = _message.Responses_YesNo.Count(x => x.ResponseValue && x.QuestionId == question.QuestionId);
                        question.YesOrNoResponseSummary.NoCount = _message.Responses_YesNo.Count(x => !x.ResponseValue && x.QuestionId == question.QuestionId);
                        // The member lists, like the counts, are filtered to this question's id.
                        if(_message.Responses_YesNo.Any(x => x.ResponseValue && x.QuestionId == question.QuestionId))
                        {
                            question.YesOrNoResponseSummary.MembersYesList = _message.Responses_YesNo.Where(x => x.ResponseValue && x.QuestionId == question.QuestionId).
                                                                                    Select(x => new KeyValuePair<Guid, List<Guid>>(x.UserId, x.Members)).ToList();
                        }
                        if(_message.Responses_YesNo.Any(x => !x.ResponseValue && x.QuestionId == question.QuestionId))
                        {
                            question.YesOrNoResponseSummary.MembersNoList = _message.Responses_YesNo?.Where(x => !x.ResponseValue && x.QuestionId == question.QuestionId).
                                                                                Select(x => new KeyValuePair<Guid, List<Guid>>(x.UserId, x.Members)).ToList();
                        }
                    }
                    break;
                case QuestionType.Numeric:
                    // Numeric values are added to an existing collection if there is one, rather
                    // than replacing it, in the order they appear in Responses_Numeric.
                    if(question.NumericResponseSummaries == null)
                    {
                        question.NumericResponseSummaries = new ObservableCollection<NumericResponseSummary>();
                    }
                    if(_message.Responses_Numeric != null && _message.Responses_Numeric.Count > 0)
                    {
                        foreach(var numericResponseSummary in _message.Responses_Numeric.Where(x => x.QuestionId == question.QuestionId))
                        {
                            // Only the value is copied; the responding user and members are not
                            // kept for numeric answers.
                            question.NumericResponseSummaries.Add(new NumericResponseSummary() { ResponseValue = numericResponseSummary.ResponseValue });
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds one line for each pair whose key matches a user summary: the comma-separated full
        /// names of the matching members, then the responder's name in parentheses. For example,
        /// responder Ann Lee with members X and Y gives "X, Y (Ann Lee)". With no matching members,
        /// the line is just " (Ann Lee)". A null or empty list, or one with no known responders,
        /// shows no alert.
        /// </summary>
        private async void PopulateUsers(List<KeyValuePair<Guid, List<Guid>>> responseProxyAndMembersList)
        {
            if(responseProxyAndMembersList != null && responseProxyAndMembersList.Count > 0)
            {
                var keyValuePairStringBuilder = new StringBuilder();
                foreach(var keyValuePair in responseProxyAndMembersList)
                {
                    // Comparing with true treats a null UserSummaries the same as no match, so the
                    // pair is skipped.
                    if(App.State.UserSummaries?.Any(x => x.Id == keyValuePair.Key) == true)
                    {
                        var memberNames = "";
                        // Members are matched by id against the pair's value list. Ids with no
                        // member summary are simply left out of the names.
                        if(App.State.MemberSummaries?.Any(x => keyValuePair.Value.Contains(x.Id)) == true)
                        {
                            memberNames = string.Join(", ", App.State.MemberSummaries.Where(x => keyValuePair.Value.Contains(x.Id)).Select(x => x.FullName));
                        }
                        // First always finds an element here, because the Any check above has
                        // already confirmed that a user with this id exists.
                        var proxyName = App.State.UserSummaries.Where(x => x.Id == keyValuePair.Key).Select(x => x.Forename + " " + x.Surname).First();
                        if(!string.IsNullOrEmpty(memberNames))
                        {
                            keyValuePairStringBuilder.Append(memberNames);
                        }

                        if(proxyName != null)
                        {
                            // AppendLine ends each responder's entry, so every pair shows on its
                            // own line in the alert.
                            keyValuePairStringBuilder.AppendLine(" (" + proxyName + ")");
                        }
                    }
                }
                // The alert is shown on the current page, cast to the page type bound to this
                // model, and only when at least one line was built.
                if(keyValuePairStringBuilder.Length > 0)
                {
                    await ((CaptureBasePage<QuestionTypeReplyListModel>)this.GetCurrentPage()).DisplayAlert(AppResources.Members, $"{keyValuePairStringBuilder}", AppResources.OkButton);
                }
            }
        }
    }
}
