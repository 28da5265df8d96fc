/*
 * Backs a page for composing a draft message that can carry questions, recipients, a subject, a
 * body and file attachments. Init must run before the commands or store-backed methods are used:
 * it fetches the message and employee stores, creates and dispatches a new draft when none exists
 * for the id, and subscribes to store updates that replace CurrentMessage. Edits to subject, body,
 * type and attachments are dispatched to the message store as events rather than applied to
 * CurrentMessage directly, and the subscription brings the stored result back. The view reaches
 * the model through the ICommand properties, the ModelReady and DisplayAlertRequest events, and
 * the public helper methods.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Capture.Common.Models;
using Capture.Mobile.ViewModels.Extensions;
using Capture.Mobile.Common;
using Capture.Mobile.Resx;
using Capture.Mobile.Services;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.State.Employees;
using Capture.Mobile.State.Messages;
using Capture.Mobile.State.Messages.Events;
using Capture.Mobile.ViewModels;
using Capture.Mobile.Views.Messaging;
using WELVOTO.Mobile.Core;
using WELVOTO.Mobile.Core.DependencyServices;
using WELVOTO.Mobile.Core.State;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Xamarin.Forms;
using Xamvvm;
using ResourceImage = Capture.Mobile.Common.ResourceImage;

namespace Capture.Mobile.Views {
    public class CreateNewQuestionPageModel : CaptureBasePageModel
    {
        #region local variables
        /// <summary>
        /// Identifier of the message being composed; every store lookup, dispatched event, saved
        /// file path and navigation target is keyed by it.
        /// </summary>
        private readonly Guid _messageId;
        private readonly IOrganisationService _organisationService;
        private readonly IImageHelper _imageHelper;
        /// <summary>
        /// Assigned only in Init, and only when App.State is not null; UploadDocs, the update
        /// methods, DeleteDraftMessage and the commands all dispatch through it.
        /// </summary>
        private MessageDetailStore _messageStore;
        private EmployeeStore _employeeStore;

        private ObservableCollection<ObservableQuestion> _questionsList;
        private Capture.Mobile.Shared.ReadModels.MessageDetail _currentMessage;
        private string _timeStamp;
        private ICommand _addQuestion;
        private ICommand _editQuestion;
        private ICommand _sendMessage;
        private ICommand _previewQuestion;
        private ICommand _removeFile;
        /// <summary>
        /// PlaceholderTo and PlaceholderSubject have no initializer, so they are null until the
        /// view sets them. The text getters return them for empty values, and SendMessage treats a
        /// subject equal to PlaceholderSubject as missing.
        /// </summary>
        public string PlaceholderTo;
        public string PlaceholderSubject;
        /// <summary>
        /// Returned by GetBodyText for an empty body; SendMessage rejects a body equal to this
        /// text.
        /// </summary>
        public string PlaceholderBody = "Message";
        #endregion

        /// <summary>
        /// Raised with true near the end of Init, after every command property has been assigned
        /// and before base.Init runs.
        /// </summary>
        public event EventHandler<bool> ModelReady;

        #region Properties
        public ObservableCollection<ObservableQuestion> QuestionsList
        {
            get { return _questionsList; }
            set
            {
               if (Equals(_questionsList, value)) return;
                _questionsList = value;
                OnPropertyChanged();
            }
        }

        public Shared.ReadModels.MessageDetail CurrentMessage
        {
            get { return _currentMessage; }
            set
            {
                if (Equals(_currentMessage, value))
                {
                    return;
                }

                _currentMessage = value;
                OnPropertyChanged();
            }
        }

        public string TimeStamp
        {
            get { return _timeStamp; }
            set
            {
               if (string.Equals(_timeStamp, value)) return;
                _timeStamp = value;
                OnPropertyChanged();
            }
        }

        public ICommand AddQuestion
        {
            get { return _addQuestion; }
            set
            {
                if (Equals(_addQuestion, value)) return;
                _addQuestion = value;
                OnPropertyChanged();
            }
        }

        public ICommand EditQuestion
        {
            get { return _editQuestion; }
            set
            {
                if (Equals(_editQuestion, value)) return;
                _editQuestion = value;
                OnPropertyChanged();
            }
        }

        public ICommand SendMessage
        {
            get { return _sendMessage; }
            set
            {
                if (Equals(_sendMessage, value)) return;
                _sendMessage = value;
                OnPropertyChanged();
            }
        }

        public ICommand PreviewQuestion
        {
            get { return _previewQuestion; }
            set
            {
                if (Equals(_previewQuestion, value)) return;
                _previewQuestion = value;
                OnPropertyChanged();
            }
        }

        public ICommand RemoveFile
        {
            get { return _removeFile; }
            set
            {
                if (Equals(_removeFile, value)) return;
                _removeFile = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Holds only attachments picked on this page during this session; it is started empty in
        /// the constructor and never filled from the stored message.
        /// </summary>
        private ObservableCollection<FileItem> _FilesList;
        public ObservableCollection<FileItem> FilesList
        {
            get => _FilesList;
            set
            {
                if (Equals(_FilesList, value)) return;
                _FilesList = value;
                OnPropertyChanged(nameof(FilesList));
            }
        }

        private ImageSource _removeNotificationIcon;
        public ImageSource RemoveNotificationIcon
        {
            get => _removeNotificationIcon;
            set
            {
                if (Equals(_removeNotificationIcon, value)) return;
                _removeNotificationIcon = value;
                OnPropertyChanged(nameof(RemoveNotificationIcon));
            }
        }

        /// <summary>
        /// Raised with the alert text when a picked file has an unrecognised type, leaving the view
        /// to show it.
        /// </summary>
        public event EventHandler<string> DisplayAlertRequest;


        private bool _isFileListVisible;

        public bool IsFileListVisible
        {
            get { return _isFileListVisible; }
            set
            {
                if (_isFileListVisible == value) return;
                _isFileListVisible = value;
                OnPropertyChanged(nameof(IsFileListVisible));
            }
        }

        #endregion

        #region Constructor
        public CreateNewQuestionPageModel(Guid messageId)
        {
            _messageId = messageId;
            // The page reads the message as it appears (its Delete item), before Init has run.
            CurrentMessage = App.State?.Messages.GetItem(messageId);
            // Resolved from DependencyService; UploadDocs uses it to write the picked file's bytes
            // to disk.
            _imageHelper = DependencyService.Get<IImageHelper>();

            // Used by GetToTextAsync to look up organisation members by id.
            _organisationService = new OrganisationService(); 
            FilesList = new ObservableCollection<FileItem>();
            RemoveNotificationIcon = ResourceImage.RemoveNotificationIcon;
            IsFileListVisible = false;
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Lets the user pick one file, writes its bytes to an artifact path built from a fresh
        /// temporary id, the message id and the file extension, then, if the type is recognised,
        /// adds it to FilesList and dispatches AttachmentAdded. A cancelled pick (null) or a
        /// zero-length file adds nothing. Any exception from picking, saving or dispatching is
        /// caught and discarded, so the user gets no error.
        /// </summary>
        public async Task UploadDocs()
        {
            try
            {
                FileData fileData = await CrossFilePicker.Current.PickFile();

                FileItem fileItem = null;
                if (fileData != null)
                {
                    // This id only names the saved file; AttachmentAdded is given a separate new
                    // Guid.
                    Guid artifactTempId = Guid.NewGuid();
                    string extn = System.IO.Path.GetExtension(fileData.FilePath);
                    string filePathToSave = Utils.GetArtifactFilePath(artifactTempId, _messageId, extn);
                    // A zero-length file is never saved, so fileItem stays null and the block
                    // below is skipped.
                    if (fileData.DataArray.Length > 0)
                    {
                        await _imageHelper.SaveImage(fileData.DataArray, filePathToSave);
                        string fileName = fileData.FileName;
                        if (string.IsNullOrEmpty(fileName))
                        {
                            fileName = Utils.GetFileNameFromPathOrUrl(fileData.FilePath);
                        }
                        fileItem = new FileItem(fileName, filePathToSave);
                    }

                    if (fileItem != null)
                    {
                        // The type comes from the extension of the display name, not of the saved
                        // path. The check runs after the bytes are written, so a rejected file has
                        // already been saved to filePathToSave.
                        FileType uploadFileType = Capture.Common.Common.Utils.GetFileType(System.IO.Path.GetExtension(fileItem.FileName));
                        if (uploadFileType != FileType.Unknown)
                        {
                            FilesList.Add(fileItem);
                            // The item is added to the local list first, then the store event is
                            // dispatched on a worker thread and awaited.
                            await Task.Run(() => _messageStore.Dispatch(new AttachmentAdded(_messageId, Guid.NewGuid(), filePathToSave, uploadFileType)));
                        }
                        else
                        {
                            DisplayAlertRequest?.Invoke(this, "File type not supported. Please upload some other file.");
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        #endregion

        #region Override Base Methods
        internal override async Task Init()
        {
            // Store wiring happens only when the running application is App and App.State is set;
            // the commands below are created either way.
            if (Xamarin.Forms.Application.Current is App app)
            {
                var appState = App.State;
                if (appState != null)
                {
                    _messageStore = appState.Messages;
                    _employeeStore = appState.Employees;

                    // Read again here because the constructor's read may have run before the store
                    // held the message.
                    CurrentMessage = _messageStore.GetItem(_messageId);
                    // With no stored message, a new draft typed Message is built with the current
                    // time and dispatched as MessageCreated, so later events for this id have a
                    // message to apply to. TimeStamp is set only in this branch.
                    if (CurrentMessage == null)
                    {
                        var date = DateTime.Now;
                        TimeStamp = date.ToString();
                        CurrentMessage = new Capture.Mobile.Shared.ReadModels.MessageDetail()
                        {
                            Id = _messageId,
                            MessageType = MessageType.Message,
                            DateCreated = date
                        };

                        await Task.Run(() => _messageStore.Dispatch(new MessageCreated(CurrentMessage, true)));
                    }

                    // QuestionsList stays null when the message has no question set; SendMessage
                    // checks for null before using it.
                    if (CurrentMessage?.Questionset?.Questions() != null)
                    {
                        QuestionsList = new ObservableCollection<ObservableQuestion>(CurrentMessage.GetObservableQuestions());
                    }
                }

                // Each store change for this id replaces CurrentMessage, and null values are
                // ignored, so the page keeps its last copy when the store emits null.
                // QuestionsList is not rebuilt here.
                _messageStore.ObserveWhere(x => x.Id == _messageId)
                    .Subscribe(x =>
                {
                    if (x != null)
                    {
                        CurrentMessage = x;
                    }
                });
            }

            // The action sheet lists the readable names of QuestionType, and the chosen name's
            // list position is parsed back as the enum value. For example, picking the third name
            // gives IndexOf 2, the string "2" parses to the QuestionType whose value is 2, and
            // navigation opens AddQuestionModel for that type with no existing question.
            AddQuestion = new Command(async () =>
            {
                var questionTypes = Utils.ConvertEnumToReadableList<QuestionType>().ToList();
                string action = await ((Page)this.GetCurrentPage()).DisplayActionSheet("Select Question Type", "Cancel", null,  questionTypes.ToArray());
                // Dismissing the sheet or choosing Cancel skips navigation, but the click event
                // below is still sent.
                if (!string.IsNullOrEmpty(action) && action != "Cancel")
                {
                    if (Enum.TryParse(questionTypes.IndexOf(action).ToString(), out QuestionType questionType))
                    {
                        await SafeNavigate(new AddQuestionModel(_messageId, questionType, null));
                    }
                }

                // Recorded on every tap, whether or not a question type was chosen.
                Utils.SendDataToAmplitude("CreateNewQuestionPage_AddQuestion_Click");
            });

            // The parameter is cast to Guid to find the question. A new ObservableQuestion holding
            // the selected item's id, text, type and options is handed to the edit page in place
            // of the list item itself.
            EditQuestion = new Command(async param =>
            {
                if (param != null && QuestionsList.Any())
                {
                    var args = QuestionsList.FirstOrDefault(q => q.QuestionId == (Guid)param);
                    if (args != null)
                    {
                        var observableQuestion = new ObservableQuestion
                        {
                            QuestionId = args.QuestionId,
                            QuestionText = args.QuestionText,
                            QuestionType = args.QuestionType,
                            Options = args.Options
                        };
                        await SafeNavigate(new AddQuestionModel(_messageId, args.QuestionType, observableQuestion));
                    }
                }
            });

            // Order matters here. The type update to Question is dispatched before any validation,
            // so it takes effect even when the send is then refused. Sending requires at least one
            // employee or member, plus a subject and a body that are non-empty and differ from
            // their placeholders. The two early returns skip the click event at the end, which is
            // reached only after a successful send or the missing-recipient alert.
            SendMessage = new BaseCommand(async param => {
                if (QuestionsList != null && QuestionsList.Any())
                {
                    await Task.Run(() => _messageStore.Dispatch(new MessageTypeUpdated(_messageId, MessageType.Question)));
                }
                if ((CurrentMessage.Employees != null && CurrentMessage.Employees.Any()) ||
                    (CurrentMessage.Members != null && CurrentMessage.Members.Any()))
                {
                    if (string.IsNullOrEmpty(CurrentMessage.SubjectText) || CurrentMessage.SubjectText == PlaceholderSubject)
                    {
                        await ((Page)this.GetCurrentPage()).DisplayAlert(AppResources.CreateNewQuestion, AppResources.EnterSubjectText, "Cancel");
                        return;
                    }
                    
                    if (string.IsNullOrEmpty(CurrentMessage.BodyText) || CurrentMessage.BodyText == PlaceholderBody)
                    {
                        await ((Page)this.GetCurrentPage()).DisplayAlert(AppResources.CreateNewQuestion, AppResources.EnterBodyText, "Cancel");
                        return;
                    }

                    await Task.Run(() => _messageStore.Dispatch(new MessageSent(_messageId)));

                    await this.PopPageAsync();
                }
                else
                {
                    await ((Page)this.GetCurrentPage()).DisplayAlert(AppResources.CreateNewQuestion, AppResources.SelectMemberorEmployee, AppResources.CancelButton);
                }
                Utils.SendDataToAmplitude("CreateNewQuestionPage_SendMessage_Click");
            });

            


            // Passes the current QuestionsList as is, which may be null when the message had no
            // question set.
            PreviewQuestion = new Command( async param =>
            {
                await SafeNavigate(new MessageQuestionsSummaryModel(_messageId, QuestionsList));
            });

            // Removes the item from the local list only; no store event is dispatched, so an
            // attachment already recorded through AttachmentAdded stays on the message.
            RemoveFile = new BaseCommand(param =>
            {
                if (param is FileItem item)
                {
                    if (FilesList != null && FilesList.Count > 0 && FilesList.Contains(item))
                    {
                        FilesList.Remove(item);
                    }
                }
            });

            ModelReady?.Invoke(this, true);
            await base.Init();
        }

        public void RecipientSelection(string recipientType)
        {
            // Navigates to the recipient tagging page for this message, passing the recipient type
            // through unchanged.
            GetNavigationCommand(_ => new TagRecipientPageModel(_messageId, recipientType)).Execute(null);
        }

        public void UpdateSubject(string subject)
        {
            // Not awaited: the caller returns before the dispatch runs, and an exception inside it
            // is not observed here. UpdateBody below behaves the same way.
            Task.Run(() => _messageStore.Dispatch(new SubjectUpdated(_messageId, subject)));
        }

        public void UpdateBody(string body)
        {
            Task.Run(() => _messageStore.Dispatch(new BodyUpdated(_messageId, body)));
        }

        /// <summary>
        /// Builds a "name; " string from the message's recipients. Employees are matched by id
        /// against the employee store and members against the organisation service, skipping
        /// unknown ids and deleted members. For example, employees Ann and Bob plus member Cy give
        /// "Ann; Bob; Cy; ". With no recipient ids at all, or on any exception, PlaceholderTo is
        /// returned; ids that all fail to match give an empty string.
        /// </summary>
        public async Task<string> GetToTextAsync()
        {
            if ((CurrentMessage.Employees == null || CurrentMessage.Employees.Count == 0) &&
                (CurrentMessage.Members == null || CurrentMessage.Members.Count == 0))
            {
                return PlaceholderTo;
            }

            try
            {
                var employees = _employeeStore.GetState();
                // The member request starts before the employee loop, so it runs while employee
                // names are collected and is awaited only if Members is set.
                var membersTask = _organisationService.GetMembersForOrganisation();
                var recipients = string.Empty;
                if (CurrentMessage.Employees != null)
                {
                    
                    foreach (var id in CurrentMessage.Employees)
                    {
                        var employee = employees.FirstOrDefault(e => e.Id == id);
                        if (employee != null)
                        {
                            recipients += employee.FirstName + "; ";
                        }
                    }
                }
                if (CurrentMessage.Members != null)
                {
                    var members = await membersTask;
                    foreach (var id in CurrentMessage.Members)
                    {
                        var member = members.FirstOrDefault(m => m.Id == id);
                        if (member != null && !member.IsDeleted)
                        {
                            recipients += member.ForeName + "; ";
                        }
                    }
                }

                return recipients;
            }
            catch (Exception ex)
            {
                return PlaceholderTo;
            }
        }


        public string GetBodyText()
        {
            // An empty or null body falls back to PlaceholderBody. GetSubjectText below does the
            // same with PlaceholderSubject, which may itself be null.
            if (string.IsNullOrEmpty(CurrentMessage.BodyText))
            {
                return PlaceholderBody;
            }
            else
            {
                return CurrentMessage.BodyText;
            }
        }

        public string GetSubjectText()
        {
            if (string.IsNullOrEmpty(CurrentMessage.SubjectText))
            {
                return PlaceholderSubject;
            }
            else
            {
                return CurrentMessage.SubjectText;
            }
        }

        /// <summary>
        /// Asks for confirmation, then dispatches DeleteMessage synchronously, unlike the other
        /// dispatches here, and closes the page. Declining, or an empty message id, leaves both the
        /// message and the page in place.
        /// </summary>
        public async Task DeleteDraftMessage()
        {
            var confirmationResult = await ((Page)this.GetCurrentPage()).DisplayAlert(AppResources.Delete, AppResources.ConfirmMessageDelete,
                AppResources.YesButton, AppResources.NoButton);

            if (confirmationResult && _messageId != Guid.Empty)
            {
                _messageStore.Dispatch(new DeleteMessage(_messageId));
                await this.PopPageAsync();
            }
        }
        #endregion
    }
}
