/*
 * Reply to a multiple-choice question, holding the one chosen option's id.
 */
using System;

namespace Capture.Mobile.Shared.ReadModels
{
	public class QuestionResponse_MultipleChoice : QuestionResponse_Base
	{
		public Guid ResponseId { get; set; }
	}
}
