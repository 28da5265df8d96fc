/*
 * Full read model of one message: author and source organisation, type, subject and body with
 * optional alternative versions, the people and groups it targets, recipients, answers gathered
 * for its question set, dates, payment link and attachments. Most collections start as empty
 * lists. AlternativeContents and Attachments have no initial value and stay null until set.
 */
namespace Capture.Mobile.Shared.ReadModels
{
    using System;
    using System.Collections.Generic;
    using Capture.Mobile.Shared.Enums;
    using WELVOTO.Mobile.Models.Transport;
    public class MessageDetail : IStatefulItem
    {
        public Guid Id { get; set; }
        public Guid AuthorUserId { get; set; }
        public string AuthorUserDisplayName { get; set; }
        public string SourceOrganisationDisplayName { get; set; }
        public MessageUserType AuthorUserType { get; set; }
        public MessageType MessageType { get; set; }
        public string SubjectText { get; set; }
        public string BodyText { get; set; }
        public ICollection<AlternativeContents> AlternativeContents { get; set; }
        /// <summary>
        /// Targets are kept in separate Guid lists for employees, employee groups, members and
        /// member groups. TaggedMembers is a further, separate list.
        /// </summary>
        public List<Guid> Employees { get; set; } = new List<Guid>();
        public List<Guid> EmployeeGroups { get; set; } = new List<Guid>();
        public List<Guid> Members { get; set; } = new List<Guid>();
        public List<Guid> MemberGroups { get; set; } = new List<Guid>();
        public List<Guid> TaggedMembers { get; set; } = new List<Guid>();
        public Guid SourceOrganisationId { get; set; }
        public Guid? TargetOrganisationId { get; set; }
        public List<MessageRecipient> Recipients { get; set; } = new List<MessageRecipient>();

        /// <summary>
        /// Answers are split by question kind into five typed lists, one for each QuestionResponse
        /// class.
        /// </summary>
        public List<QuestionResponse_Freeform> Responses_Freeform { get; set; } =
            new List<QuestionResponse_Freeform>();

        public List<QuestionResponse_MultipleChoice> Responses_MultipleChoice { get; set; } =
            new List<QuestionResponse_MultipleChoice>();

        public List<QuestionResponse_MultipleSelect> Responses_MultipleSelect { get; set; } =
            new List<QuestionResponse_MultipleSelect>();

        public List<QuestionResponse_Numeric> Responses_Numeric { get; set; } =
            new List<QuestionResponse_Numeric>();

        public List<QuestionResponse_YesNo> Responses_YesNo { get; set; } = new List<QuestionResponse_YesNo>();
        public Guid? OriginalMessageId { get; set; }
        public DateTime DateCreated { get; set; }
        /// <summary>
        /// Nullable, while DateCreated is not, so a message can carry a creation time with no send
        /// time.
        /// </summary>
        public DateTime? DateSent { get; set; }
        public bool ReadOnly { get; set; }
        public MessageToOrganisationRecipientType OrganisationRecipientType { get; set; }
        public QuestionSet Questionset { get; set; }
        public bool SingleMessagePerUser { get; set; }
        public Guid? PaymentRequestId { get; set; }
        public List<ArtifactSummary> Attachments { get; set; }
        public bool IsDeleted { get; set; }
    }
}
