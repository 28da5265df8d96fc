/*
 * Builds the message list screen from the shared message store, filtered by ListType into Inbox,
 * Outbox, Sent or Drafts views. Init takes the store from App.State, synchronises it, builds the
 * list once, and then wires the rebuild triggers: store change notifications visible to the
 * current user, the "FilterMessagingTimeLine" message that switches ListType, and the
 * pull-to-refresh command. Every rebuild goes through PrepareInboxItems, which runs
 * BuildInboxItems one at a time. BuildInboxItems refills Messages and Replies, adds reply-summary
 * rows for questions, and publishes MessagesList sorted newest first. OnNavigateAway releases the
 * subscriptions that Init creates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Capture.Common;
using Capture.Common.Common;
using Capture.Common.Models;
using WELVOTO.Mobile.Core.Extensions;
using WELVOTO.Mobile.Core.Services;
using WELVOTO.Mobile.Core.State;
using Capture.Mobile.Common;
using Capture.Mobile.Resx;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.ViewModels.Extensions;
using Xamarin.Forms;

namespace Capture.Mobile
{
    public class MessagingViewModel : CaptureBasePageModel
    {
        /// <summary>
        /// Taken from App.State in Init and null until then; RefreshMessages checks for null before
        /// using it.
        /// </summary>
        private Capture.Mobile.State.Messages.MessageDetailStore _messageStore;
        /// <summary>
        /// Created in Init and disposed in OnNavigateAway; each Init call overwrites it with a new
        /// subscription.
        /// </summary>
        private IDisposable _messageSubscription;

        public MessagingViewModel()
        {
        }

        /// <summary>
        /// BuildInboxItems switches on ListType; the parameterless constructor leaves it at the
        /// enum's default value.
        /// </summary>
        public MessagingViewModel(MessageListType messageListType)
        {
            this.ListType = messageListType;
        }

        ImageSource _messageIcon;
        /// <summary>
        /// Like the other properties here, the setter raises PropertyChanged only when the value
        /// actually changes.
        /// </summary>
        public ImageSource MessageIcon
        {
            get
            {
                return _messageIcon;
            }
            set
            {
                if (object.Equals(_messageIcon, value))
                    return;

                _messageIcon = value;
                OnPropertyChanged();
            }
        }

        ObservableCollection<MessageSummary> _messages;
        /// <summary>
        /// Working collection that BuildInboxItems replaces and fills in add order; MessagesList
        /// holds the same rows sorted by date.
        /// </summary>
        public ObservableCollection<MessageSummary> Messages
        {
            get
            {
                return _messages;
            }
            set
            {
                if (object.Equals(_messages, value))
                    return;

                _messages = value;
                OnPropertyChanged();
            }
        }

        ObservableCollection<MessageSummary> _messagesList;
        /// <summary>
        /// Replaced as a whole at the end of each build, so listeners get one PropertyChanged and
        /// not one change per row.
        /// </summary>
        public ObservableCollection<MessageSummary> MessagesList
        {
            get
            {
                return _messagesList;
            }
            set
            {
                if (object.Equals(_messagesList, value))
                    return;

                _messagesList = value;
                OnPropertyChanged();
            }
        }

        ObservableCollection<MemberSummary> _members;
        public ObservableCollection<MemberSummary> Members
        {
            get
            {
                return _members;
            }
            set
            {
                if (object.Equals(_members, value))
                    return;

                _members = value;
                OnPropertyChanged();
            }
        }

        ICommand _newMessageCommand;
        public ICommand NewMessageCommand
        {
            get
            {
                return _newMessageCommand;
            }
            set
            {
                if (object.Equals(_newMessageCommand, value))
                    return;

                _newMessageCommand = value;
                OnPropertyChanged();
            }
        }

        ICommand _viewDetailCommand;
        public ICommand ViewDetailCommand
        {
            get
            {
                return _viewDetailCommand;
            }
            set
            {
                if (object.Equals(_viewDetailCommand, value))
                    return;

                _viewDetailCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// One entry per original message that has replies in the current list, rebuilt on every
        /// build and used to add question summary rows.
        /// </summary>
        List<RepliesCount> _replies;
        public List<RepliesCount> Replies
        {
            get
            {
                return _replies;
            }
            set
            {
                if (object.Equals(_replies, value))
                    return;

                _replies = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A plain field, so assigning it raises no change notification; it takes effect only at
        /// the next build.
        /// </summary>
        public MessageListType ListType;

        string _headingText;
        /// <summary>
        /// BuildInboxItems sets this per list type and later compares it with the literals "Sent",
        /// "Inbox" and "Drafts" to choose which date a row shows, so changing these strings changes
        /// that choice.
        /// </summary>
        public string HeadingText
        {
            get
            {
                return _headingText;
            }
            set
            {
                if (string.Equals(_headingText, value))
                    return;

                _headingText = value;
                OnPropertyChanged();
            }
        }

        bool _loading;
        /// <summary>
        /// True while the first load and each store-triggered rebuild run.
        /// </summary>
        public bool Loading
        {
            get
            {
                return _loading;
            }
            set
            {
                if (_loading == value)
                    return;

                _loading = value;
                OnPropertyChanged();
            }
        }

        bool _isRefreshing;
        /// <summary>
        /// Drives the pull-to-refresh indicator for RefreshMessages.
        /// </summary>
        public bool IsRefreshing
        {
            get
            {
                return _isRefreshing;
            }
            set
            {
                if (_isRefreshing == value)
                    return;

                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        /// <summary>
        /// Each read returns a new Command. The rebuild is queued on the main thread and not
        /// awaited, so IsRefreshing can return to false before the list is rebuilt. Before Init has
        /// set the store, the command only toggles IsRefreshing.
        /// </summary>
        public ICommand RefreshMessages =>
            new Command(async () =>
            {
                IsRefreshing = true;

                if (_messageStore != null)
                {
                    await _messageStore.SynchroniseAll();
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await PrepareInboxItems();
                    });
                }
                IsRefreshing = false;
            });

        /// <summary>
        /// Order matters here: the store is synchronised and the list built before the change
        /// subscription, commands and filter message are set up, and base.Init runs last.
        /// </summary>
        internal async override Task Init()
        {
            MessageIcon = ResourceImage.MessageIcon;

            var app = (App)Application.Current;
            if(app != null)
            {
                // App.State is static; the cast above only confirms that an application instance
                // exists.
                var state = App.State;
                if (state != null)
                {
                    this.Loading = true;
                    this._messageStore = state.Messages;
                    // Synchronising first means the initial list reflects the store after a pull.
                    await this._messageStore.SynchroniseAll();

                    await PrepareInboxItems();
                    this.Loading = false;
                }
            }

            // The async lambda is not awaited by the observable, so notifications can overlap;
            // PrepareInboxItems serialises the rebuilds. Null changes and changes not visible to
            // the current user trigger no rebuild.
            this._messageSubscription = _messageStore.Observe().Subscribe(async m =>
                                          {
                                              if(m != null && m.IsMessagesVisible(DeviceSettings.Instance.UserId))
                                              {
                                                  this.Loading = true;
                                                  await PrepareInboxItems();
                                                  this.Loading = false;
                                                  }
                                              });

            // A fresh Guid becomes the id of the message the editor creates.
            NewMessageCommand = new Xamvvm.BaseCommand(async param =>
            {
                await SafeNavigate<Views.CreateNewQuestionPageModel>(new Views.CreateNewQuestionPageModel(Guid.NewGuid()));
            });

            // The parameter must be a Guid; any other value makes the cast throw.
            ViewDetailCommand = new Xamvvm.BaseCommand(async param =>
            {
                var id = (Guid)param;

                MessageDetail message = _messageStore.GetItem(id);

                // A question that has at least one response, opened by someone who is not one of
                // its recipients, goes to the reply list. The current user's own editable message
                // (not ReadOnly) reopens in the editor with the same id. Everything else,
                // including an id the store does not return, opens the detail page.
                if (message != null && message.MessageType == MessageType.Question && CheckForResponses(message)
                    && message.Recipients.All(recipient => recipient.UserId != DeviceSettings.Instance.UserId))
                {
                    await SafeNavigate<Views.Messaging.QuestionTypeReplyListModel>(new Views.Messaging.QuestionTypeReplyListModel(message));
                }
                else if (message != null && !message.ReadOnly && message.AuthorUserId == DeviceSettings.Instance.UserId)
                {
                    await SafeNavigate<Views.CreateNewQuestionPageModel>(new Views.CreateNewQuestionPageModel(id));
                }
                else
                {
                    await SafeNavigate<Views.MessageDetailPageModel>(new Views.MessageDetailPageModel(id));
                }
                ((MasterDetailPage)Application.Current.MainPage).IsPresented = false;
            });

            // The sender type is object, so a message from any sender switches the list type and
            // rebuilds.
            MessagingCenter.Subscribe<object, MessageListType>(this, "FilterMessagingTimeLine", async (sender, listType) =>
            {
                ListType = listType;
                await PrepareInboxItems();
            });

            await base.Init();
        }

        /// <summary>
        /// Undoes what Init set up; the store subscription and the filter message stop triggering
        /// rebuilds after this.
        /// </summary>
        internal override void OnNavigateAway()
        {
            if (_messageSubscription != null)
            {
                _messageSubscription.Dispose();
            }

            MessagingCenter.Unsubscribe<object, MessageListType>(this, "FilterMessagingTimeLine");
            base.OnNavigateAway();
        }

        /// <summary>
        /// True when any of the five response collections has an entry; each collection is
        /// enumerated, so none may be null.
        /// </summary>
        bool CheckForResponses(MessageDetail message)
        {
            if (message.Responses_Freeform.Any() ||
                message.Responses_MultipleChoice.Any() ||
                message.Responses_MultipleSelect.Any() ||
                message.Responses_Numeric.Any() ||
                message.Responses_YesNo.Any())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Display row for the message list; the date shown is chosen by the builder and set after
        /// construction.
        /// </summary>
        public class MessageSummary
        {

            /// <summary>
            /// Stores the values exactly as given.
            /// </summary>
            public MessageSummary(string subject, string body, string author, Guid id, DateTime? dateSent, FormattedString messageType, string avatarBackground, Avatar profileAvatar, string initials, bool read)
            {
                this.Subject = subject;
                this.Body = body;
                this.Author = author;
                this.Id = id;
                this.DateSent = dateSent;
                this.MessageType = messageType;
                this.AvatarBackground = avatarBackground;
                this.ProfileAvatar = profileAvatar;
                this.Initials = initials;
                this.Read = read;
            }

            /// <summary>
            /// A non-null summaryText marks a reply-summary row; it is also passed to
            /// GetFormatedMessageText to build the type label.
            /// </summary>
            public MessageSummary(MessageDetail message, string avatarBackground, Avatar profileAvatar, string summaryText = null)
            {
                this.Subject = message.SubjectText;
                var employeeStore = App.State.Employees;
                // An employee author who is not among the organisation's employees is shown with
                // the deleted-employee name.
                if (message.AuthorUserType == MessageUserType.Employee && employeeStore?.GetItem(e => e.UserId == message.AuthorUserId) == null)
                {
                    this.Author = AppResources.DeletedEmployeeDisplayName;
                }
                else
                {
                    // A reply summary shows an empty author.
                    this.Author = summaryText == null ? message.AuthorUserDisplayName : "";
                }

                this.Body = message.BodyText;
                this.Id = message.Id;
                this.DateSent = message.DateSent;
                this.MessageType = Capture.Mobile.Utils.GetFormatedMessageText(message.MessageType,summaryText);
                this.AvatarBackground = avatarBackground;
                this.ProfileAvatar = profileAvatar;
                // Initials always come from the author's display name, even when Author shows the
                // deleted-employee name.
                this.Initials = message.AuthorUserDisplayName.GetInitials();
                // Read is true only when the current user is a recipient who has read the message,
                // so a message the user sent without being a recipient shows as unread.
                this.Read = message.Recipients.Any(x => x.UserId == DeviceSettings.Instance.UserId && x.Read);
            }

            public string Subject { get; set; }
            public string Body { get; set; }
            public string Author { get; set; }
            public Guid Id { get; set; }
            public DateTime? DateSent { get; set; }
            public FormattedString MessageType { get; set; }
            public string AvatarBackground { get; set; }
            public Avatar ProfileAvatar { get; set; }
            public string Initials { get; set; }
            public bool Read { get; set; }

        }

        /// <summary>
        /// Pairs an original message with the number of distinct authors who replied to it.
        /// </summary>
        public class RepliesCount
          {
            public int Count { get; set; }
            public MessageDetail Message { get; set; }
        }

        /// <summary>
        /// One slot, so only one build runs at a time; later callers wait asynchronously.
        /// </summary>
        private readonly System.Threading.SemaphoreSlim _prepareSemaphore = new System.Threading.SemaphoreSlim(1, 1);

        /// <summary>
        /// Rebuilds one at a time: a pull's rebuild and the store's change rebuilds each reset
        /// Messages and Replies and then await, so side by side they would add to each other's lists.
        /// </summary>
        async Task PrepareInboxItems()
        {
            await _prepareSemaphore.WaitAsync();
            try
            {
                await BuildInboxItems();
            }
            finally
            {
                // Released in finally so that a failed build does not block every later rebuild.
                _prepareSemaphore.Release();
            }
        }

        /// <summary>
        /// Must run under the semaphore; it resets and refills the shared collections across
        /// several awaits.
        /// </summary>
        async Task BuildInboxItems()
        {
            var employees = App.State.Employees;
            var avatarService = new UserAvatarInitial();

            List<MessageDetail> filteredMessages = new List<MessageDetail>();

            // Deleted messages are left out of every list and also out of the original-message
            // lookup below.
            var userMessages = _messageStore.GetItems(m => !m.IsDeleted);

            switch (this.ListType)
            {
                // Inbox holds every message not written by the current user.
                case MessageListType.Received:
                    filteredMessages = (from x in userMessages
                                        where x.AuthorUserId != DeviceSettings.Instance.UserId
                                        select x).ToList();
                    this.HeadingText = "Inbox";

                    break;
                case MessageListType.Outbox:
                    this.HeadingText = "Outbox";

                    // Outbox holds messages whose id string appears among the values of a task not
                    // yet completed; authorship is not checked.
                    var incompleteTasks = await RestTaskProcessor.Instance.GetTasks(t => t.Completed == false);
                    foreach (var messageDetail in userMessages)
                    {
                        if (messageDetail != null)
                        {
                            if (incompleteTasks.Any(t => t.Values.Contains(messageDetail.Id.ToString())))
                            {
                                filteredMessages.Add(messageDetail);
                            }
                        }
                    }
                    break;
                case MessageListType.Sent:
                    // Sent and Drafts both need the current user as author and differ only in
                    // ReadOnly: ReadOnly messages are sent, editable ones are drafts.
                    filteredMessages = (from x in userMessages
                                        where x.AuthorUserId == DeviceSettings.Instance.UserId && x.ReadOnly
                                        select x).ToList();
                    this.HeadingText = "Sent";
                    break;
                case MessageListType.Draft:
                    filteredMessages = (from x in userMessages
                                        where x.AuthorUserId == DeviceSettings.Instance.UserId && !x.ReadOnly
                                        select x).ToList();
                    this.HeadingText = "Drafts";
                    break;
            }

            // Replies is reset here because the loop below adds to it and checks it for originals
            // already counted.
            this.Replies = new List<RepliesCount>();

            Messages = new ObservableCollection<MessageSummary>();
            foreach (var messageDetail in filteredMessages.Distinct())
            {
                Avatar avatarImage = null;
                string avatarInitials = null;
                // Defaults to the Primary style colour as hex; an employee author's own colour
                // replaces it when set.
                var avatarBackgroundColor = ((Color)new Capture.Common.Styles()["Primary"]).GetHexString();

                // Authors who are not in the employee store fall through to the avatar service
                // below.
                var employeeSummary = employees?.GetItem(x => x.UserId == messageDetail.AuthorUserId);
                if (employeeSummary != null)
                {
                    Capture.Common.Common.Utils.GetAvatarInitialsToProfile(employeeSummary.Avatar, employeeSummary.FirstName, employeeSummary.LastName,
                        ref avatarImage, ref avatarInitials);

                    if (employeeSummary.AvatarBackgroundColor != null)
                    {
                        avatarBackgroundColor = employeeSummary.AvatarBackgroundColor;
                    }
                }

                // Used only when the employee lookup gave neither an image nor initials, and only
                // the image is taken; MessageSummary derives initials from the display name
                // anyway.
                if (avatarImage == null && avatarInitials == null)
                {
                       var authorAvatarInitials = await avatarService.GetUserAvatarInitialsFromUserId(messageDetail.AuthorUserId);
                       avatarImage = authorAvatarInitials.Avatar;
                }

                switch (messageDetail.MessageType)
                {
                    case MessageType.Message:
                        // A Message with an OriginalMessageId is a reply; one without it is listed
                        // as a standalone message.
                        if (messageDetail.OriginalMessageId != null)
                        {
                            // The original is searched for among all non-deleted messages, not
                            // only those in the current list.
                            var originalMessage = (from x in userMessages
                                                   where x.Id == messageDetail.OriginalMessageId
                                                   select x).FirstOrDefault();

                        // Replies to questions are not listed one by one; the question's summary
                        // row added after the loop stands for them. Replies to other originals are
                        // listed in Sent, Inbox and Drafts but not in Outbox.
                        if (originalMessage != null && originalMessage.MessageType != MessageType.Question)
                            {
                                    if (this.HeadingText == "Sent" || this.HeadingText == "Inbox")
                                        this.Messages.Add(new MessageSummary(messageDetail, avatarBackgroundColor, avatarImage) { DateSent = messageDetail.DateSent });
                                    else if (this.HeadingText == "Drafts")
                                        this.Messages.Add(new MessageSummary(messageDetail, avatarBackgroundColor, avatarImage) { DateSent = messageDetail.DateCreated });

                            }
                                // The count is of distinct authors, not comments. For example,
                                // three comments on the same original from two people give a Count
                                // of 2. Each original is counted once.
                                if (originalMessage != null && Replies.All(r => r.Message != originalMessage))
                                {
                                // Only replies in the current filtered list are counted.
                                var repliesCount = (from message2 in filteredMessages
                                                    where message2.OriginalMessageId == originalMessage.Id
                                                    select message2.AuthorUserId).Distinct().Count();
                                Replies.Add(new RepliesCount { Count = repliesCount, Message = originalMessage });
                            }
                        }
                        else
                        {
                             // Sent and Inbox show when a message was sent; every other list shows
                             // when it was created.
                             if (this.HeadingText == "Sent" || this.HeadingText == "Inbox")
                                this.Messages.Add(new MessageSummary(messageDetail, avatarBackgroundColor, avatarImage) { DateSent = messageDetail.DateSent });
                             else if (this.HeadingText == "Drafts")
                                this.Messages.Add(new MessageSummary(messageDetail, avatarBackgroundColor, avatarImage) { DateSent = messageDetail.DateCreated });
                             else
                                this.Messages.Add(new MessageSummary(messageDetail, avatarBackgroundColor, avatarImage) { DateSent = messageDetail.DateCreated });
                        }

                        break;
                    case MessageType.Announcement:
                    // Drafts and Outbox show when announcements and questions were created.
                    case MessageType.Question:
                        // Announcements and questions use the same rule: the sent date in Sent and
                        // Inbox, the created date elsewhere.
                        if (this.HeadingText == "Sent" || this.HeadingText == "Inbox")
                            this.Messages.Add(new MessageSummary(messageDetail, avatarBackgroundColor, avatarImage) { DateSent = messageDetail.DateSent });
                        else
                            this.Messages.Add(new MessageSummary(messageDetail, avatarBackgroundColor, avatarImage) { DateSent = messageDetail.DateCreated });
                        break;
                    // Other message types get no row.
                    default:
                        break;
                }
            }

            if (this.Replies.Any())
            {
                foreach (var replie in this.Replies)
                {
                    // Only question originals get a summary row; counts for other originals are
                    // kept but not shown.
                    if (replie.Message.MessageType == MessageType.Question)
                    {
                        // For example, a question sent to 5 recipients with replies from 2
                        // distinct authors reads " 2 out of 5 recipients has replied".
                        string summaryText = $" {replie.Count} out of {replie.Message.Recipients.Count} recipients has replied";
                        // Summary rows use a fixed blue background and no avatar image, and their
                        // empty author marks them as summaries.
                        this.Messages.Add(new MessageSummary(replie.Message, "#0054d1", null, summaryText));
                    }
                }
            }

            // Newest first; rows with no DateSent sort below all dated rows, because null compares
            // as the smallest value.
            MessagesList = new ObservableCollection<MessageSummary>(Messages.OrderByDescending(x => x.DateSent));
        }
    }
}
