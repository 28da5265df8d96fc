/*
 * Common fields of a reply to a question: user, reply and question ids, a list of member ids and
 * the question type; each subclass adds one typed answer.
 */
using System;
using System.Collections.Generic;
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Shared.ReadModels
{
	public abstract class QuestionResponse_Base : IQuestionResponse
	{
		public Guid UserId { get; set; }

		public Guid ReplyId { get; set; }

		public Guid QuestionId { get; set; }

		public List<Guid> Members { get; set; }

		public QuestionType QuestionType { get; set; }
	}
}
