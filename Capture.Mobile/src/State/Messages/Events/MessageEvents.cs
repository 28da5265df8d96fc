/*
 * Event classes with readonly payload fields, each carrying the target message Id plus the values
 * its change needs. The message detail store handles each one in an On overload that adjusts its
 * local copy where relevant and queues a matching service call.
 */
using System;
using System.Collections.Generic;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Messages.Events
{
	/// <summary>
	/// Carries only the message Id. The store flags the message IsDeleted rather than removing it,
	/// then queues the delete call.
	/// </summary>
	public class DeleteMessage : Event
	{
		public DeleteMessage(Guid id)
		{
			Id = id;
		}
	}

	/// <summary>
	/// The store makes no local change for this event and only queues an upload call with these
	/// values.
	/// </summary>
	public class AttachmentAdded : Event
	{
		public readonly Guid ArtifactId;
		public readonly string FilePath;
		public readonly FileType ArtifactType;
		public AttachmentAdded(Guid id, Guid artifactId, string filePath, FileType artifactType)
		{
			Id = id;
			ArtifactId = artifactId;
			ArtifactType =artifactType;
			FilePath = filePath;
		}

	}

	public class MessageRead : Event
	{
		public MessageRead(Guid id)
		{
			Id = id;
		}
	}

	public class MessageTypeUpdated : Event
	{
		public readonly MessageType MessageType;

		public MessageTypeUpdated(Guid id, MessageType messageType)
		{
			Id = id;
			MessageType = messageType;
		}
	}

	/// <summary>
	/// This answer event and the four after it leave the stored message untouched. The store only
	/// forwards QuestionId and the answer to the service.
	/// </summary>
	public class YesNoAnswerUpdated : Event
	{
		public readonly Guid QuestionId;
		public readonly bool Answer;

		public YesNoAnswerUpdated(Guid id, Guid questionId, bool answer)
		{
			Id = id;
			QuestionId = questionId;
			Answer = answer;
		}
	}

	public class NumericAnswerUpdated : Event
	{
		public readonly Guid QuestionId;
		public readonly int Answer;

		public NumericAnswerUpdated(Guid id, Guid questionId, int answer)
		{
			Id = id;
			QuestionId = questionId;
			Answer = answer;
		}
	}

	public class FreeformAnswerUpdated : Event
	{
		public readonly Guid QuestionId;
		public readonly string Answer;

		public FreeformAnswerUpdated(Guid id, Guid questionId, string answer)
		{
			Id = id;
			QuestionId = questionId;
			Answer = answer;
		}
	}

	public class MultipleChoiceAnswerUpdated : Event
	{
		public readonly Guid QuestionId;
		public readonly Guid Selected;

		public MultipleChoiceAnswerUpdated(Guid id, Guid questionId, Guid selected)
		{
			Id = id;
			QuestionId = questionId;
			Selected = selected;
		}
	}

	public class MultipleSelectAnswerUpdated : Event
	{
		public readonly Guid QuestionId;
		/// <summary>
		/// Stores the caller's list reference, so later changes to that list show through this
		/// event.
		/// </summary>
		public readonly List<Guid> Selected;

		public MultipleSelectAnswerUpdated(Guid id, Guid questionId, List<Guid> selected)
		{
			Id = id;
			QuestionId = questionId;
			Selected = selected;
		}
	}

	/// <summary>
	/// A question whose QuestionId is already present replaces the existing one in the store, and
	/// the service add is still queued.
	/// </summary>
	public class MultipleSelectQuestionAdded : Event
	{
		public readonly Question_MultipleSelect Question;

		public MultipleSelectQuestionAdded(Guid id, Question_MultipleSelect question)
		{
			Id = id;
			Question = question;
		}
	}

	public class MultipleChoiceQuestionAdded : Event
	{
		public readonly Question_MultipleChoice Question;

		public MultipleChoiceQuestionAdded(Guid id, Question_MultipleChoice question)
		{
			Id = id;
			Question = question;
		}
	}

	/// <summary>
	/// The store queues a removal only when the question is present, so a repeated removal does
	/// nothing.
	/// </summary>
	public class QuestionRemoved : Event
	{
		public readonly Guid QuestionId;

		public QuestionRemoved(Guid id, Guid questionId)
		{
			Id = id;
			QuestionId = questionId;
		}
	}
}
