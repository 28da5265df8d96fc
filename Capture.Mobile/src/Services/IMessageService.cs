/*
 * Declares the asynchronous message operations: two list reads, creating a message or a reply,
 * editing, recipients, questions, answers, attachments, sending, deletion and read marking. From
 * UpdateSubject onward, each method takes a dependentTaskIds list as its last argument and returns
 * a Guid. That Guid has the same type as the list's entries, so a result can be passed on to later
 * calls.
 */
using Capture.Mobile.Services.LocalModels;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Capture.Mobile.Services
{
	public interface IMessageService
	{
		Task<List<MessageDetail>> GetMessages();
		Task<List<MessageDetail>> GetOrganisationMessages();
		/// <summary>
		/// CreateMessage and CreateReply take no dependency list, yet their returned Guid can be
		/// listed among a later call's dependentTaskIds.
		/// </summary>
		Task<Guid> CreateMessage(CreateMessageRequest createMessageRequest);
		/// <summary>
		/// The reply's own id is supplied by the caller, together with the id of the message it
		/// answers.
		/// </summary>
		Task<Guid> CreateReply(Guid replyId, Guid originalMessageId);
		Task<Guid> UpdateSubject(Guid messageId, string subject, List<Guid> dependentTaskIds);
		Task<Guid> UpdateBody(Guid messageId, string body, List<Guid> dependentTaskIds);
		Task<Guid> UpdateMessageType(Guid messageId, MessageType messageType, List<Guid> dependentTaskIds);
		Task<Guid> AddEmployee(Guid messageId, Guid employeeId, List<Guid> dependentTaskIds);
		Task<Guid> RemoveEmployee(Guid messageId, Guid employeeId, List<Guid> dependentTaskIds);
		Task<Guid> AddMember(Guid messageId, Guid memberId, List<Guid> dependentTaskIds);
		Task<Guid> RemoveMember(Guid messageId, Guid memberId, List<Guid> dependentTaskIds);
		/// <summary>
		/// Each question kind has its own add method and local model, while RemoveQuestion handles
		/// any kind by question id alone.
		/// </summary>
		Task<Guid> AddFreeformQuestion(Guid messageId, Question_Freeform question, List<Guid> dependentTaskIds);
		Task<Guid> AddNumericQuestion(Guid messageId, Question_Numeric question, List<Guid> dependentTaskIds);
		Task<Guid> AddMultipleChoiceQuestion(Guid messageId, Question_MultipleChoice question, List<Guid> dependentTaskIds);
		Task<Guid> AddMultipleSelectQuestion(Guid messageId, Question_MultipleSelect question, List<Guid> dependentTaskIds);
		Task<Guid> AddYesNoQuestion(Guid messageId, Question_YesNo question, List<Guid> dependentTaskIds);
		Task<Guid> RemoveQuestion(Guid messageId, Guid questionId, List<Guid> dependentTaskIds);
		Task<Guid> SendMessage(Guid messageId, List<Guid> dependentTaskIds);
		/// <summary>
		/// Answers are typed per question kind: a string, one selected option Guid, a list of
		/// option Guids, a bool or an int.
		/// </summary>
		Task<Guid> UpdateFreeformAnswer(Guid messageId, Guid questionId, string answer, List<Guid> dependentTaskIds);
		Task<Guid> UpdateMultipleChoiceAnswer(Guid messageId, Guid questionId, Guid selected, List<Guid> dependentTaskIds);
		Task<Guid> UpdateMultipleSelectAnswer(Guid messageId, Guid questionId, List<Guid> options, List<Guid> dependentTaskIds);
		Task<Guid> UpdateYesNoAnswer(Guid messageId, Guid questionId, bool answer, List<Guid> dependentTaskIds);
		Task<Guid> UpdateNumericAnswer(Guid messageId, Guid questionId, int answer, List<Guid> dependentTaskIds);
		Task<Guid> UploadAttachment(Guid messageId, Guid artifactId, string filePath, FileType artifactType, List<Guid> dependentTaskIds);
		Task<Guid> DeleteMessage(Guid messageId, List<Guid> dependentTaskIds);
		Task<Guid> MarkMessageAsRead(Guid messageId, List<Guid> dependentTaskIds);
	}
}
