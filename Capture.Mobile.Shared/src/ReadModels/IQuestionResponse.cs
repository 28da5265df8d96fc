/*
 * One reply to a question: who replied, the reply and question ids, the question type and a list
 * of member Guids.
 */
using System;
using System.Collections.Generic;
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Shared.ReadModels
{
	public interface IQuestionResponse
	{
		Guid UserId { get; set; }
		Guid ReplyId { get; set; }
		Guid QuestionId { get; set; }
		List<Guid> Members { get; set; }
		QuestionType QuestionType { get; set; }
	}
}
