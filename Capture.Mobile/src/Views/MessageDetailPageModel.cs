/*
 * Backs the message detail page. The constructor seeds Message from the shared app state so the
 * page has something to bind to straight away. Init then reloads the message from the message
 * store, dispatches a read event, builds the question list for question messages and fills the
 * attachment list on the main thread. It also creates the DownloadAttachment command, which opens
 * an attachment in the system browser and sends an Amplitude event. Reply navigates to a reply
 * page for the same message id.
 */
using Capture.Mobile.Common;
using Capture.Mobile.Services;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.State.Messages;
using Capture.Mobile.Views;
using Capture.Common.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Plugin.DownloadManager;
using Plugin.DownloadManager.Abstractions;
using Capture.Mobile.ViewModels;
using Capture.Mobile.ViewModels.Extensions;
using Capture.Mobile.Shared.ReadModels;
using Plugin.Media.Abstractions;
using SkiaSharp;
using Plugin.Media;
using Xamarin.Essentials;
using Xamvvm;

namespace Capture.Mobile.Views
{
    public class MessageDetailPageModel : CaptureBasePageModel
    {
        /// <summary>
        /// Fixed at construction and used by both Init and Reply, so one page model instance always
        /// stays tied to one message.
        /// </summary>
        private readonly Guid _messageId;
        private const string AmplitudeMessageEvent = "MessageDetailPage_Download_Click";
        /// <summary>
        /// Assigned only in Init, so it is null until Init has run.
        /// </summary>
        private MessageDetailStore _messageStore;

        private Shared.ReadModels.MessageDetail _message;
        public Shared.ReadModels.MessageDetail Message
        {
            get => _message;
            set
            {
                // Skipping equal values avoids raising PropertyChanged, and the binding refresh it
                // causes, when nothing changed; the other properties below follow the same rule.
                if (Equals(_message, value))
                {
                    return;
                }
                _message = value;
                OnPropertyChanged(nameof(Message));
            }
        }

        private ImageSource _messageIcon;
        public ImageSource MessageIcon
        {
            get => _messageIcon;
            set
            {
                if (Equals(_messageIcon, value))
                {
                    return;
                }
                _messageIcon = value;
                OnPropertyChanged(nameof(MessageIcon));
            }
        }

        private ICommand _updatedChoice;
        public ICommand UpdatedChoice
        {
            get => _updatedChoice;
            set
            {
                if (Equals(_updatedChoice, value))
                {
                    return;
                }
                _updatedChoice = value;
                OnPropertyChanged(nameof(UpdatedChoice));
            }
        }

        private bool _hasAttachments;
        public bool HasAttachments
        {
            get => _hasAttachments;
            set
            {
                if (_hasAttachments == value)
                {
                    return;
                }

                _hasAttachments = value;
                OnPropertyChanged(nameof(HasAttachments));
            }
        }

        private ObservableCollection<FileItem> _filesList;
        public ObservableCollection<FileItem> FilesList
        {
            get => _filesList;
            set
            {
                if (Equals(_filesList, value))
                {
                    return;
                }
                _filesList = value;
                OnPropertyChanged(nameof(FilesList));
            }
        }

        private ICommand _downloadAttachment;
        public ICommand DownloadAttachment
        {
            get => _downloadAttachment;
            set
            {
                if (Equals(_downloadAttachment, value))
                {
                    return;
                }

                _downloadAttachment = value;
                OnPropertyChanged(nameof(DownloadAttachment));
            }
        }

        /// <summary>
        /// AbortDownloading passes whatever download is held here to the download manager.
        /// </summary>
        public IDownloadFile File;

        private ObservableCollection<ObservableQuestion> _questionsList;
        public ObservableCollection<ObservableQuestion> QuestionsList
        {
            get => _questionsList;
            set
            {
                if (Equals(_questionsList, value))
                {
                    return;
                }
                _questionsList = value;
                OnPropertyChanged(nameof(QuestionsList));
            }
        }

        public MessageDetailPageModel(Guid messageId)
        {
            _messageId = messageId;
            // The page reads the message as it appears, before Init has run.
            Message = App.State?.Messages.GetItem(messageId);
            MessageIcon = ResourceImage.Message;

            // Both collections start empty so bindings never see null. Init adds to FilesList in
            // place but replaces QuestionsList with a new collection, which raises a property
            // change.
            QuestionsList = new ObservableCollection<ObservableQuestion>();
            FilesList = new ObservableCollection<FileItem>();

            CrossDownloadManager.Current.CollectionChanged += (sender, e) =>
            {
            };
        }

        /// <summary>
        /// Hands the path to the system-preferred browser. Because this is async void, the
        /// DownloadAttachment command does not await it, and the Amplitude event is sent before the
        /// browser has opened.
        /// </summary>
        public async void  DownloadFile(string filePath)
        {
            await Browser.OpenAsync(filePath, BrowserLaunchMode.SystemPreferred);
        }

        public bool IsDownloading(IDownloadFile file)
        {
            if (file == null)
            {
                return false;
            }

            // The four in-progress states count as downloading, so a PAUSED file returns true. The
            // three terminal states return false, and any other status value throws.
            switch (file.Status)
            {
                case DownloadFileStatus.PENDING:
                case DownloadFileStatus.INITIALIZED:
                case DownloadFileStatus.PAUSED:
                case DownloadFileStatus.RUNNING:
                    return true;
                case DownloadFileStatus.COMPLETED:
                case DownloadFileStatus.FAILED:
                case DownloadFileStatus.CANCELED:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void AbortDownloading()
        {
            CrossDownloadManager.Current.Abort(File);
        }

        internal override async Task Init()
        {
            // With no running application, nothing below runs, not even base.Init. With an
            // application but no state, the command is still created and base.Init still runs.
            if (App.Current != null)
            {
                var state = App.State;
                if (state != null)
                {
                    _messageStore = state.Messages;

                    // Overwrites the value read in the constructor; if the store has no such id,
                    // Message becomes null and the steps below are skipped.
                    Message = _messageStore.GetItem(_messageId);
                    if (_messageStore != null && Message != null)
                    {
                        
                        // Dispatch runs on a thread-pool thread but is awaited, so questions and
                        // attachments are built only after the read event has been dispatched.
                        await Task.Run(() =>
                        {
                            _messageStore.Dispatch(new Capture.Mobile.State.Messages.Events.MessageRead(Message.Id));
                        });
                        
                        if (Message.MessageType == MessageType.Question)
                        {
                            var observableQuestions = Message.GetObservableQuestions();
                            QuestionsList = new ObservableCollection<ObservableQuestion>(observableQuestions);
                        }

                        if (Message.Attachments != null && Message.Attachments.Any())
                        {
                            HasAttachments = true;
                            // HasAttachments turns true at once, but the files are added later on
                            // the main thread because FilesList is bound to the UI. Each URL's
                            // file name becomes the display name.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                foreach (var attachment in Message.Attachments)
                                {
                                    var name = Utils.GetFileNameFromPathOrUrl(attachment.Url);
                                    FilesList.Add(new FileItem(name, attachment.Url));
                                }
                            });
                        }
                    }
                }

                DownloadAttachment = new BaseCommand(param =>
                {
                    // The parameter's string form is used as the path to open; a null parameter
                    // would throw here.
                    var path = param.ToString();
                    DownloadFile(path);
                    Utils.SendDataToAmplitude(AmplitudeMessageEvent);
                });

                // Runs after the command exists, so the base initialisation sees
                // DownloadAttachment already set.
                await base.Init();
            }
        }

        public async void Reply()
        {
            // Always opens the reply as MessageType.Message, whatever the type of the message
            // being viewed.
            await SafeNavigate(new ReplyToMessagePageModel(_messageId, MessageType.Message));
        }
    }
}
