/*
 * Reads the user's messages and the organisation's messages straight from the server. Every write
 * on a message is not sent as an HTTP request here but handed to the inherited AddRestTask. Each
 * write passes a route template, an HTTP verb, the id of the message it affects, for most calls a
 * value such as a subject, question or answer, a list of dependent task ids, and the strings that
 * fill the template's placeholders. dependentTaskIds is forwarded unchanged, and the Guid each
 * write returns is whatever AddRestTask produces. CreateMessage and CreateReply pass null in that
 * position.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Capture.Mobile.Services.LocalModels;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using WELVOTO.Mobile.Core.Extensions;
using WELVOTO.Mobile.Core.Sync;

namespace Capture.Mobile.Services
{
    public class MessageService : BaseService, IMessageService
    {
        public async Task<List<MessageDetail>> GetMessages()
        {

            var url = TypedAppConfig.Current.BaseApiUrl + "message";
            // The empty list is returned only after a caught InvalidOperationException; a null
            // reply from GetAsync overwrites it, and then null is returned.
            var response = new List<MessageDetail>();

            using (var client = new DefaultHttpClient())
            {
                try
                {
                    response = await client.GetAsync<List<MessageDetail>>(url, HttpMethod.Get);
                }
                catch (InvalidOperationException)
                {
                }

            }

            return response;
        }


        public async Task<List<MessageDetail>> GetOrganisationMessages()
        {

            var url = TypedAppConfig.Current.BaseApiUrl + "message/organisation";
            // Same fallback as GetMessages: an empty list after InvalidOperationException,
            // otherwise the raw reply, which may be null; other exceptions propagate.
            var response = new List<MessageDetail>();

            using (var client = new DefaultHttpClient())
            {
                try
                {
                    response = await client.GetAsync<List<MessageDetail>>(url, HttpMethod.Get);
                }
                catch (InvalidOperationException)
                {
                }

            }

            return response;
        }


        #region Write
        /// <summary>
        /// The affected id comes from the request object itself, so the caller chooses the new
        /// message's id, and the whole request travels as the value.
        /// </summary>
        public async Task<Guid> CreateMessage(CreateMessageRequest createMessageRequest)
        {
            List<Guid> ids = null;
            // ids is null, so the creation is given no dependent tasks.
            return await AddRestTask<CreateMessageRequest>("message", HttpMethod.Post, createMessageRequest.MessageId, createMessageRequest, ids);

        }

        public async Task<Guid> CreateReply(Guid replyId, Guid originalMessageId)
        {
            List<Guid> ids = null;
            // The original message, not the reply, is the affected id; the route carries both,
            // with {0} the original and {1} the new reply's id.
            return await AddRestTask(@"message/{0}/reply/{1}", HttpMethod.Post, originalMessageId, ids, originalMessageId.ToString(), replyId.ToString());
        }

        public async Task<Guid> UpdateSubject(Guid messageId, string subject, List<Guid> dependentTaskIds)
        {
            // The plain subject string is the value sent, and {0} in the route is the message id;
            // UpdateBody and UpdateMessageType follow the same shape.
            return await AddRestTask<string>(@"message/{0}/subject", HttpMethod.Put, messageId, subject, dependentTaskIds, messageId.ToString());
        }

        public async Task<Guid> UpdateBody(Guid messageId, string body, List<Guid> dependentTaskIds)
        {
            return await AddRestTask<string>(@"message/{0}/body", HttpMethod.Put, messageId, body, dependentTaskIds, messageId.ToString());
        }

        public async Task<Guid> UpdateMessageType(Guid messageId, MessageType messageType, List<Guid> dependentTaskIds)
        {
            return await AddRestTask<MessageType>(@"message/{0}/messagetype", HttpMethod.Put, messageId, messageType, dependentTaskIds, messageId.ToString());
        }

        public async Task<Guid> AddEmployee(Guid messageId, Guid employeeId, List<Guid> dependentTaskIds)
        {
            // No value is passed apart from the route strings, so the ids in the path carry all
            // the data: {0} the message and {1} the employee.
            return await AddRestTask(@"message/{0}/employee/{1}", HttpMethod.Post, messageId, dependentTaskIds, messageId.ToString(), employeeId.ToString());
        }

        public async Task<Guid> RemoveEmployee(Guid messageId, Guid employeeId, List<Guid> dependentTaskIds)
        {
            return await AddRestTask(@"message/{0}/employee/{1}", HttpMethod.Delete, messageId, dependentTaskIds, messageId.ToString(), employeeId.ToString());
        }


        public async Task<Guid> AddMember(Guid messageId, Guid memberId, List<Guid> dependentTaskIds)
        {
            return await AddRestTask(@"message/{0}/member/{1}", HttpMethod.Put, messageId, dependentTaskIds, messageId.ToString(), memberId.ToString());
        }

        public async Task<Guid> RemoveMember(Guid messageId, Guid memberId, List<Guid> dependentTaskIds)
        {
            return await AddRestTask(@"message/{0}/member/{1}", HttpMethod.Delete, messageId, dependentTaskIds, messageId.ToString(), memberId.ToString());
        }

        public async Task<Guid> AddFreeformQuestion(Guid messageId, Question_Freeform question, List<Guid> dependentTaskIds)
        {
            // Each question kind has its own route segment and sends the whole question object;
            // RemoveQuestion below addresses any kind by question id alone.
            return await AddRestTask<Question_Freeform>(@"message/{0}/freeformquestion", HttpMethod.Put, messageId, question, dependentTaskIds, messageId.ToString());
        }

        public async Task<Guid> AddNumericQuestion(Guid messageId, Question_Numeric question, List<Guid> dependentTaskIds)
        {
            return await AddRestTask<Question_Numeric>(@"message/{0}/numericquestion", HttpMethod.Put, messageId, question, dependentTaskIds, messageId.ToString());
        }

        public async Task<Guid> AddMultipleChoiceQuestion(Guid messageId, Question_MultipleChoice question, List<Guid> dependentTaskIds)
        {
            return await AddRestTask<Question_MultipleChoice>(@"message/{0}/multiplechoicequestion", HttpMethod.Put, messageId, question, dependentTaskIds, messageId.ToString());
        }

        public async Task<Guid> AddMultipleSelectQuestion(Guid messageId, Question_MultipleSelect question, List<Guid> dependentTaskIds)
        {
            return await AddRestTask<Question_MultipleSelect>(@"message/{0}/multipleselectquestion", HttpMethod.Put, messageId, question, dependentTaskIds, messageId.ToString());
        }

        public async Task<Guid> AddYesNoQuestion(Guid messageId, Question_YesNo question, List<Guid> dependentTaskIds)
        {
            return await AddRestTask<Question_YesNo>(@"message/{0}/yesnoquestion", HttpMethod.Put, messageId, question, dependentTaskIds, messageId.ToString());
        }

        public async Task<Guid> RemoveQuestion(Guid messageId, Guid questionId, List<Guid> dependentTaskIds)
        {
            return await AddRestTask(@"message/{0}/question/{1}", HttpMethod.Delete, messageId, dependentTaskIds, messageId.ToString(), questionId.ToString());
        }

        /// <summary>
        /// Sending is a separate PUT on message/{id}/send, apart from the calls that build the
        /// message's content.
        /// </summary>
        public async Task<Guid> SendMessage(Guid messageId, List<Guid> dependentTaskIds)
        {
            return await AddRestTask(@"message/{0}/send", HttpMethod.Put, messageId, dependentTaskIds, messageId.ToString());
        }

        public async Task<Guid> UpdateFreeformAnswer(Guid messageId, Guid questionId, string answer, List<Guid> dependentTaskIds)
        {
            // Answer updates put the message id in {0} and the question id in {1}, and send only
            // the answer value, typed to the question kind: a string here, then a Guid, a list of
            // Guids, a bool or an int below.
            return await AddRestTask<string>(@"message/{0}/freeformquestion/{1}/answer", HttpMethod.Put, messageId, answer, dependentTaskIds, messageId.ToString(), questionId.ToString());
        }

        public async Task<Guid> UpdateMultipleChoiceAnswer(Guid messageId, Guid questionId, Guid selected, List<Guid> dependentTaskIds)
        {
            // For multiple choice the value is the single chosen option's Guid; multiple select
            // below sends the whole list of chosen option Guids.
            return await AddRestTask<Guid>(@"message/{0}/multiplechoicequestion/{1}/answer", HttpMethod.Put, messageId, selected, dependentTaskIds, messageId.ToString(), questionId.ToString());
        }

        public async Task<Guid> UpdateMultipleSelectAnswer(Guid messageId, Guid questionId, List<Guid> options, List<Guid> dependentTaskIds)
        {
            return await AddRestTask<List<Guid>>(@"message/{0}/multipleselectquestion/{1}/answer", HttpMethod.Put, messageId, options, dependentTaskIds, messageId.ToString(), questionId.ToString());
        }

        public async Task<Guid> UpdateYesNoAnswer(Guid messageId, Guid questionId, bool answer, List<Guid> dependentTaskIds)
        {
            return await AddRestTask<bool>(@"message/{0}/yesnoquestion/{1}/answer", HttpMethod.Put, messageId, answer, dependentTaskIds, messageId.ToString(), questionId.ToString());
        }

        public async Task<Guid> UpdateNumericAnswer(Guid messageId, Guid questionId, int answer, List<Guid> dependentTaskIds)
        {
            return await AddRestTask<int>(@"message/{0}/numericquestion/{1}/answer", HttpMethod.Put, messageId, answer, dependentTaskIds, messageId.ToString(), questionId.ToString());
        }


        public async Task<Guid> UploadAttachment(Guid messageId, Guid artifactId, string filePath, FileType artifactType, List<Guid> dependentTaskIds)
        {
            // The file path, wrapped in a one-item list, sits where other calls pass their value;
            // the artifact type fills {2} as its integer, so an enum value of 3 becomes "3".
            return await AddRestTask(@"message/{0}/attachment/{1}/{2}", HttpMethod.Post, messageId, new List<string>{filePath}, dependentTaskIds, messageId.ToString(), artifactId.ToString(), ((int)artifactType).ToString());
        }


        public async Task<Guid> DeleteMessage(Guid messageId, List<Guid> dependentTaskIds)
        {
            // Uses the bare message route, so the DELETE verb alone tells this call apart from
            // reading the message.
            return await AddRestTask(@"message/{0}", HttpMethod.Delete, messageId, dependentTaskIds, messageId.ToString());
        }

        public async Task<Guid> MarkMessageAsRead(Guid messageId, List<Guid> dependentTaskIds)
        {
            // A PUT on message/{id}/read with no value other than the message id in the route.
            return await AddRestTask(@"message/{0}/read", HttpMethod.Put, messageId, dependentTaskIds, messageId.ToString());
        }
        #endregion
    }
}
