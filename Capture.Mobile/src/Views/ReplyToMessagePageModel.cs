using System;
using System.Linq;
using System.Threading.Tasks;
using Capture.Mobile.Common;
using Capture.Mobile.Resx;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.State.Messages;
using Capture.Mobile.State.Messages.Events;
using WELVOTO.Mobile.Core.State;
using Xamarin.Forms;
using Xamvvm;

namespace Capture.Mobile.Views
{
    /// <summary>
    /// Page model for replying to a message: the reply gets its own id, keeps the subject and body
    /// typed on the page, and is created in the store, which queues it for the server, only when
    /// it is sent.
    /// </summary>
    public class ReplyToMessagePageModel : CaptureBasePageModel
    {
        private readonly Guid _messageId;
        private readonly Guid _replyId = Guid.NewGuid();
        private readonly MessageType _messageType;
        private MessageDetailStore _messageStore;
        private string _subject;
        private string _body;

        public string PlaceholderSubject = AppResources.Subject;
        public string PlaceholderBody = "Message";

        public ReplyToMessagePageModel(Guid messageId, MessageType messageType)
        {
            _messageId = messageId;
            _messageType = messageType;
            // The page shows the subject as it appears, before Init has run.
            Message = App.State?.Messages.GetItem(messageId);
            MessageIcon = ResourceImage.Message;
        }

        private MessageDetail _message;
        /// <summary>
        /// The message being replied to.
        /// </summary>
        public MessageDetail Message
        {
            get => _message;
            set
            {
                if (Equals(_message, value))
                    return;

                _message = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(HasReplies));
                OnPropertyChanged(nameof(DisplayMessageEditor));
            }
        }

        public ImageSource MessageIcon { get; }

        public bool IsQuestionType => _messageType == MessageType.Question;

        public bool PlainMessage => !IsQuestionType;

        /// <summary>
        /// True once the signed-in user has replied to the message; a message takes one reply from
        /// each recipient.
        /// </summary>
        public bool HasReplies => Message?.Recipients?.Any(r => r.UserId == DeviceSettings.Instance.UserId && r.RepliedId != null) == true;

        public bool DisplayMessageEditor => !HasReplies;

        internal override async Task Init()
        {
            if (App.Current != null && App.State != null)
            {
                _messageStore = App.State.Messages;
                Message = _messageStore.GetItem(_messageId);
            }

            await base.Init();
        }

        /// <summary>
        /// The reply starts with the subject of the message it answers.
        /// </summary>
        public string GetSubjectText()
        {
            if (!string.IsNullOrEmpty(_subject))
                return _subject;

            return string.IsNullOrEmpty(Message?.SubjectText) ? PlaceholderSubject : Message.SubjectText;
        }

        public void UpdateSubject(string subject)
        {
            _subject = subject;
        }

        public void UpdateBody(string body)
        {
            _body = body;
        }

        /// <summary>
        /// Creates the reply to the message, sets its subject and body and sends it, then leaves
        /// the page. A reply with no body is not sent.
        /// </summary>
        public async void Reply()
        {
            if (string.IsNullOrEmpty(_body) || _body == PlaceholderBody)
            {
                await ((Page)this.GetCurrentPage()).DisplayAlert(AppResources.Reply, AppResources.EnterBodyText, AppResources.CancelButton);
                return;
            }

            var subject = GetSubjectText();
            var reply = new MessageDetail
            {
                Id = _replyId,
                MessageType = _messageType,
                OriginalMessageId = _messageId,
                SubjectText = subject,
                BodyText = _body,
                DateCreated = DateTime.Now
            };

            await Task.Run(() =>
            {
                _messageStore.Dispatch(new ReplyCreated(reply, _messageId));
                _messageStore.Dispatch(new SubjectUpdated(_replyId, subject));
                _messageStore.Dispatch(new BodyUpdated(_replyId, _body));
                _messageStore.Dispatch(new MessageSent(_replyId));
            });

            await this.PopPageAsync();
        }
    }
}
