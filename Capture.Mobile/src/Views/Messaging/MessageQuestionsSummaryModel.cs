/*
 * Backs a page that shows one message's subject and body together with a list of questions. The
 * constructor keeps the message id and the question collection, using an empty collection when
 * none is given. Init later looks the message up by that id in the app state's message store and
 * copies its body and subject into bindable properties. It then builds the UpdateAnswers command,
 * which depends on the store Init found. Every property setter raises a change notification only
 * when the new value differs from the stored one.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Capture.Mobile.Common;
using Capture.Mobile.State.Messages;
using WELVOTO.Mobile.Core.State;
using WELVOTO.Mobile.Models;
using Xamarin.Forms;
using ObservableQuestion = Capture.Common.Models.ObservableQuestion;

namespace Capture.Mobile.Views.Messaging
{
	public class MessageQuestionsSummaryModel : CaptureBasePageModel
	{
		private System.Collections.ObjectModel.ObservableCollection<ObservableQuestion> _questionsList;
		private ICommand _updateAnswers;
		private bool _enableEdit = true;
		private ImageSource _messageIcon = ResourceImage.ManageIcon;
		private MessageDetailStore _messageStore;
		private readonly Guid _messageId;

		public System.Collections.ObjectModel.ObservableCollection<ObservableQuestion> QuestionsList
		{
			get { return _questionsList; }
			set
			{
				// ObservableCollection does not override Equals, so this is a reference check:
				// assigning the same instance raises nothing, but a different instance with
				// identical items does.
				if (Equals(_questionsList, value))
				{
					return;
				}
				_questionsList = value;
				OnPropertyChanged(nameof(QuestionsList));
			}
		}

		public bool EnableEdit
		{
			get { return _enableEdit; }
		
			set
			{
				if (_enableEdit == value)
				{
					return;
				}
				_enableEdit = value;
				OnPropertyChanged(nameof(EnableEdit));
			}
		}

		public ImageSource MessageIcon
		{
			get { return _messageIcon; }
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

		public ICommand UpdateAnswers
		{
			get { return _updateAnswers; }
			set
			{
				if (Equals(_updateAnswers, value))
				{
					return;
				}
				_updateAnswers = value;
				OnPropertyChanged(nameof(UpdateAnswers));
			}
		}

		private bool _enableUserToAnswer;

		public bool EnableUserToAnswer
		{
			get { return _enableUserToAnswer; }
			set
			{
				if (_enableUserToAnswer == value)
				{
					return;
				}
				_enableUserToAnswer = value;
				OnPropertyChanged(nameof(EnableUserToAnswer));
			}
		}

		private string _messageBody;

		public string MessageBody
		{
			get { return _messageBody; }
			set
			{
				// Ordinal comparison treats two nulls as equal, so clearing an already empty body
				// raises no event.
				if (string.Equals(_messageBody, value, StringComparison.Ordinal))
				{
					return;
				}
				_messageBody = value;
				OnPropertyChanged(nameof(MessageBody));
			}
		}

		private string _messageSubject;

		public string MessageSubject
		{
			get { return _messageSubject; }
			set
			{
				if (string.Equals(_messageSubject, value, StringComparison.Ordinal))
				{
					return;
				}
				_messageSubject = value;
				OnPropertyChanged(nameof(MessageSubject));
			}
		}

		public MessageQuestionsSummaryModel(Guid messageId, System.Collections.ObjectModel.ObservableCollection<ObservableQuestion> questionsList)
		{
			_messageId = messageId;
			// A null argument becomes an empty collection, so bindings never see a null list.
			QuestionsList = questionsList ?? new System.Collections.ObjectModel.ObservableCollection<ObservableQuestion>();
		}

		internal override Task Init()
		{
			// When there is no running App or app state, _messageStore stays null and MessageBody
			// and MessageSubject keep their defaults.
			if (App.Current != null)
			{
				var appState = App.State;
				if (appState != null)
				{
					_messageStore = appState.Messages;
					var message = _messageStore.GetItem(_messageId);

					MessageBody = message.BodyText;
					MessageSubject = message.SubjectText;
				}
			}

			UpdateAnswers = new Command(() =>
			{
				// The command does nothing unless Init found a store and EnableUserToAnswer has
				// been set to true.
				if (_messageStore != null && EnableUserToAnswer)
				{
					var message = _messageStore.GetItem(_messageId);
				}
			});

			// Base Init runs last, after the command exists and the message text has been copied.
			return base.Init();
		}

		public override void OnAppearing()
		{
			base.OnAppearing();
		}
	}
}
