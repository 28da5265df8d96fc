/*
 * Holds the list of message details and turns each message event into a local change plus a queued
 * service call. Every On overload looks the message up by the event's Id and does nothing when it
 * is absent, so events for unknown messages are dropped. Creations go through AddCreateTask. Later
 * edits go through AddUpdateTaskWithDependencies, whose callback receives dependent task ids from
 * the base store and passes them on to the service. Each emission from Observe triggers SaveState,
 * and SynchroniseAll replaces the state with the merged personal and organisation lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Capture.Mobile.Services;
using Capture.Mobile.Services.LocalModels;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.State.Messages.Events;
using WELVOTO.Mobile.Core.Extensions;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Messages
{
	public class MessageDetailStore : StoreWithDependentTasks<MessageDetail>
	{
		private readonly IMessageService _messageService;

		/// <summary>
		/// The constructor is private, so outside code obtains the store only through Instance.
		/// </summary>
		private static readonly MessageDetailStore _instance = new MessageDetailStore();

		private MessageDetailStore()
		{
			_messageService = new MessageService();

			// Each emission from Observe triggers SaveState. The subscription lasts as long as
			// this singleton.
			this.Observe().Subscribe(async es => await SaveState());

			StateChangedEvent += (sender, e) =>
			{

				// A MessageCreated event is reported only when SendToServer is also set, so a
				// creation kept local is not counted. Any other event is reported whenever its
				// SendDataToAmplitude flag is set.
				if (e.SendDataToAmplitude)
				{
					if (e is MessageCreated messageEvent)
					{
						if (messageEvent.SendToServer)
							Utils.SendDataToAmplitude(e.GetType().FullName);
					}
					else
						Utils.SendDataToAmplitude(e.GetType().FullName);
				}
			};
		}

		public static Task<MessageDetailStore> Instance => GetInitialisedInstance<MessageDetailStore>(_instance);

		/// <summary>
		/// A new Id is added, and a create request is queued only when SendToServer is set. A known
		/// Id is replaced locally with no service call.
		/// </summary>
		public async Task On(MessageCreated ev)
		{
			try
			{
				if (GetItem(ev.Message.Id) == null)
				{
					AddItem(ev.Message);

					if (ev.SendToServer)
					{
						var createMessage = new CreateMessageRequest
						{
							MessageId = ev.Message.Id,
							MessageType = ev.Message.MessageType,
							DateCreated = ev.Message.DateCreated
						};
						await AddCreateTask(ev.Message.Id, () => _messageService.CreateMessage(createMessage));
					}
				}
				else
				{
					AddOrReplaceItem(ev.Message);
				}
			}
			catch (Exception)
			{
				
			}
		}

		/// <summary>
		/// Unlike MessageCreated, a reply whose Id already exists is ignored entirely. Nothing is
		/// replaced or queued.
		/// </summary>
		public async Task On(ReplyCreated ev)
		{
			if (GetItem(ev.Message.Id) == null)
			{
				AddItem(ev.Message);

				await AddCreateTask(ev.Message.Id, () => _messageService.CreateReply(ev.Message.Id, ev.OriginalMessageId));
			}
		}

		/// <summary>
		/// Subject, body and type edits set the local field first, then queue the same value. The
		/// lambda captures ev, so the queued call sends this event's value.
		/// </summary>
		public async Task On(SubjectUpdated ev)
		{
			var message = GetItem(ev.Id);
			if (message != null)
			{
				message.SubjectText = ev.Subject;
				await AddUpdateTaskWithDependencies(ev.Id, (dependentTaskIds) => _messageService.UpdateSubject(ev.Id, ev.Subject, dependentTaskIds));
			}
		}

		public async Task On(BodyUpdated ev)
		{
			var message = GetItem(ev.Id);
			if (message != null)
			{
				message.BodyText = ev.Body;
				await AddUpdateTaskWithDependencies(ev.Id, (dependentTaskIds) => _messageService.UpdateBody(ev.Id, ev.Body, dependentTaskIds));
			}
		}

		public async Task On(MessageTypeUpdated ev)
		{
			var message = GetItem(ev.Id);
			if (message != null)
			{
				message.MessageType = ev.MessageType;
				await AddUpdateTaskWithDependencies(ev.Id, (dependentTaskIds) => _messageService.UpdateMessageType(ev.Id, ev.MessageType, dependentTaskIds));
			}
		}

		public async Task On(EmployeeAdded ev)
		{
			var message = GetItem(ev.Id);
			if (message != null)
			{
				// A null list is created on demand. The Contains check turns repeated adds into
				// no-ops, so adding the same employee twice queues one service call, not two.
				if (message.Employees == null)
					message.Employees = new List<Guid>();

				if (!message.Employees.Contains(ev.EmployeeId))
				{
					message.Employees.Add(ev.EmployeeId);

					await AddUpdateTaskWithDependencies(ev.Id, (dependentTaskIds) => _messageService.AddEmployee(ev.Id, ev.EmployeeId, dependentTaskIds));
				}
			}
		}

		public async Task On(EmployeeRemoved ev)
		{
			var message = GetItem(ev.Id);
			if (message != null)
			{
				if (message.Employees == null)
					message.Employees = new List<Guid>();

				// Removing an Id that is not in the list changes nothing and queues nothing.
				if (message.Employees.Contains(ev.EmployeeId))
				{
					message.Employees.Remove(ev.EmployeeId);

					await AddUpdateTaskWithDependencies(ev.Id, (dependentTaskIds) => _messageService.RemoveEmployee(ev.Id, ev.EmployeeId, dependentTaskIds));
				}
			}
		}

		/// <summary>
		/// Members follow the same null, duplicate and missing-Id rules as Employees.
		/// </summary>
		public async Task On(MemberAdded ev)
		{
			var message = GetItem(ev.Id);
			if (message != null)
			{
				if (message.Members == null)
					message.Members = new List<Guid>();

				if (!message.Members.Contains(ev.MemberId))
				{
					message.Members.Add(ev.MemberId);

					await AddUpdateTaskWithDependencies(ev.Id, (dependentTaskIds) => _messageService.AddMember(ev.Id, ev.MemberId, dependentTaskIds));
				}
			}
		}

		public async Task On(MemberRemoved ev)
		{
			var message = GetItem(ev.Id);
			if (message != null)
			{
				if (message.Members == null)
					message.Members = new List<Guid>();

				if (message.Members.Contains(ev.MemberId))
				{
					message.Members.Remove(ev.MemberId);

					await AddUpdateTaskWithDependencies(ev.Id, (dependentTaskIds) => _messageService.RemoveMember(ev.Id, ev.MemberId, dependentTaskIds));
				}
			}
		}

		public async Task On(FreeformQuestionAdded ev)
		{
			var message = GetItem(ev.Id);
			if (message != null)
			{
				if (message.Questionset == null)
					message.Questionset = new QuestionSet();

				// A question with the same QuestionId is removed first, so re-adding replaces it
				// rather than duplicating it. The service add is queued either way.
				if (message.Questionset.QuestionList.Any(x => x.Key == ev.Question.QuestionId))
				{
					message.Questionset.Remove(ev.Question.QuestionId);
				}

				message.Questionset.Add(ev.Question);

				await AddUpdateTaskWithDependencies(ev.Id, (dependentTaskIds) => _messageService.AddFreeformQuestion(ev.Id, ev.Question, dependentTaskIds));
			}
		}

		/// <summary>
		/// Same replace-then-add steps as the freeform handler; only the service call differs.
		/// </summary>
		public async Task On(MultipleChoiceQuestionAdded ev)
		{
			var message = GetItem(ev.Id);
			if (message != null)
			{
				if (message.Questionset == null)
					message.Questionset = new QuestionSet();

				if (message.Questionset.QuestionList.Any(x => x.Key == ev.Question.QuestionId))
				{
					message.Questionset.Remove(ev.Question.QuestionId);
				}

				message.Questionset.Add(ev.Question);

				await AddUpdateTaskWithDependencies(ev.Id, (dependentTaskIds) => _messageService.AddMultipleChoiceQuestion(ev.Id, ev.Question, dependentTaskIds));
			}
		}

		public async Task On(MultipleSelectQuestionAdded ev)
		{
			var message = GetItem(ev.Id);
			if (message != null)
			{
				if (message.Questionset == null)
					message.Questionset = new QuestionSet();

				if (message.Questionset.QuestionList.Any(x => x.Key == ev.Question.QuestionId))
				{
					message.Questionset.Remove(ev.Question.QuestionId);
				}

				message.Questionset.Add(ev.Question);

				await AddUpdateTaskWithDependencies(ev.Id, (dependentTaskIds) => _messageService.AddMultipleSelectQuestion(ev.Id, ev.Question, dependentTaskIds));
			}
		}

		public async Task On(NumericQuestionAdded ev)
		{
			var message = GetItem(ev.Id);
			if (message != null)
			{
				if (message.Questionset == null)
					message.Questionset = new QuestionSet();

				if (message.Questionset.QuestionList.Any(x => x.Key == ev.Question.QuestionId))
				{
					message.Questionset.Remove(ev.Question.QuestionId);
				}

				message.Questionset.Add(ev.Question);

				await AddUpdateTaskWithDependencies(ev.Id, (dependentTaskIds) => _messageService.AddNumericQuestion(ev.Id, ev.Question, dependentTaskIds));
			}
		}

		public async Task On(YesNoQuestionAdded ev)
		{
			var message = GetItem(ev.Id);
			if (message != null)
			{
				if (message.Questionset == null)
					message.Questionset = new QuestionSet();

				if (message.Questionset.QuestionList.Any(x => x.Key == ev.Question.QuestionId))
				{
					message.Questionset.Remove(ev.Question.QuestionId);
				}

				message.Questionset.Add(ev.Question);

				await AddUpdateTaskWithDependencies(ev.Id, (dependentTaskIds) => _messageService.AddYesNoQuestion(ev.Id, ev.Question, dependentTaskIds));
			}
		}

		public async Task On(QuestionRemoved ev)
		{
			var message = GetItem(ev.Id);
			if (message != null)
			{
				if (message.Questionset == null)
					message.Questionset = new QuestionSet();

				// Only a question that is present is removed and sent on; a missing one queues
				// nothing.
				if (message.Questionset.QuestionList.Any(x => x.Key == ev.QuestionId))
				{
					message.Questionset.Remove(ev.QuestionId);

					await AddUpdateTaskWithDependencies(ev.Id, (dependentTaskIds) => _messageService.RemoveQuestion(ev.Id, ev.QuestionId, dependentTaskIds));
				}
			}
		}

		/// <summary>
		/// The message must exist, but answer handlers never touch the local question set and only
		/// queue the service update.
		/// </summary>
		public async Task On(FreeformAnswerUpdated ev)
		{
			var message = GetItem(ev.Id);
			if (message != null)
			{
				await AddUpdateTaskWithDependencies(ev.Id, (dependentTaskIds) => _messageService.UpdateFreeformAnswer(ev.Id, ev.QuestionId, ev.Answer, dependentTaskIds));
			}
		}

		public async Task On(MultipleChoiceAnswerUpdated ev)
		{
			var message = GetItem(ev.Id);
			if (message != null)
			{
				await AddUpdateTaskWithDependencies(ev.Id, (dependentTaskIds) => _messageService.UpdateMultipleChoiceAnswer(ev.Id, ev.QuestionId, ev.Selected, dependentTaskIds));
			}
		}

		public async Task On(MultipleSelectAnswerUpdated ev)
		{
			var message = GetItem(ev.Id);
			if (message != null)
			{
				await AddUpdateTaskWithDependencies(ev.Id, (dependentTaskIds) => _messageService.UpdateMultipleSelectAnswer(ev.Id, ev.QuestionId, ev.Selected, dependentTaskIds));
			}
		}

		public async Task On(YesNoAnswerUpdated ev)
		{
			var message = GetItem(ev.Id);
			if (message != null)
			{
				await AddUpdateTaskWithDependencies(ev.Id, (dependentTaskIds) => _messageService.UpdateYesNoAnswer(ev.Id, ev.QuestionId, ev.Answer, dependentTaskIds));
			}
		}

		public async Task On(NumericAnswerUpdated ev)
		{
			var message = GetItem(ev.Id);
			if (message != null)
			{
				await AddUpdateTaskWithDependencies(ev.Id, (dependentTaskIds) => _messageService.UpdateNumericAnswer(ev.Id, ev.QuestionId, ev.Answer, dependentTaskIds));
			}
		}
		
		public async Task On(MessageRead ev)
		{
			var message = GetItem(ev.Id);
			if (message != null)
			{
				if (message.Recipients == null)
					message.Recipients = new List<MessageRecipient>();

				// A message with no recipients is neither flagged nor reported. With recipients,
				// the call is queued even when the current user is not among them. For example,
				// recipients A and B with UserId C flag nobody, yet MarkMessageAsRead is still
				// queued.
				if (message.Recipients.Any())
				{
					var me = message.Recipients.FirstOrDefault(x => x.UserId == DeviceSettings.Instance.UserId);
					if (me != null)
						me.Read = true;

					await AddUpdateTaskWithDependencies(ev.Id, (dependentTaskIds) => _messageService.MarkMessageAsRead(ev.Id, dependentTaskIds));
				}
			}
		}

		public async Task On(MessageSent ev)
		{
			var message = GetItem(ev.Id);
			if (message != null)
			{
				// Set read-only locally as soon as sending is requested, before the queued send
				// runs.
				message.ReadOnly = true;
				await AddUpdateTaskWithDependencies(ev.Id, (dependentTaskIds) => _messageService.SendMessage(ev.Id, dependentTaskIds));
			}
		}

		public async Task On(AttachmentAdded ev)
		{
			// The message must exist, but the attachment is not recorded on it here; only the
			// upload is queued.
			var lookup = GetItem(ev.Id);
			if (lookup != null)
			{
				await AddUpdateTaskWithDependencies(ev.Id, (dependentTaskIds) => _messageService.UploadAttachment(lookup.Id, ev.ArtifactId, ev.FilePath, ev.ArtifactType, dependentTaskIds));
			}
		}

		public async Task On(DeleteMessage ev)
		{
			var lookup = GetItem(ev.Id);
			if (lookup != null)
			{
				// The item stays in the store with IsDeleted set instead of being removed.
				lookup.IsDeleted = true;
				await AddUpdateTaskWithDependencies(ev.Id, (dependentTaskIds) => _messageService.DeleteMessage(lookup.Id, dependentTaskIds));
			}
		}

		/// <summary>
		/// Personal messages come first. Organisation messages are appended only when their Id is
		/// not already present, and the combined list is then sorted by DateSent, newest first. For
		/// example, personal A, B and organisation B, C give A, B, C ordered by DateSent. When no
		/// organisation messages come back, the personal list keeps the order the service returned.
		/// </summary>
		public override async Task SynchroniseAll()
		{
			List<MessageDetail> serverMessages = await _messageService.GetMessages();
			List<MessageDetail> allMessages = serverMessages;

			var organisationMessages = await _messageService.GetOrganisationMessages();

			if (organisationMessages != null && organisationMessages.Count > 0)
			{

				 List<MessageDetail> orgMessagesNotInIndiviual = organisationMessages.Where(x => allMessages.All(o => o.Id != x.Id)).ToList();

				if (orgMessagesNotInIndiviual != null)
				{
					allMessages = allMessages?.Concat(orgMessagesNotInIndiviual)
											   .OrderByDescending(x => x.DateSent)
											   .ToList();
				}
			}
			

			// A null or empty result leaves the existing state as it was instead of clearing it.
			if (allMessages != null && allMessages.Count > 0)
			{
				 await SetState(allMessages);
			}
		}
	}
}
