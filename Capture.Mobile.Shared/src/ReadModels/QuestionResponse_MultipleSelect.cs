/*
 * Reply to a multiple-select question, holding the ids of every chosen option.
 */
using System;
using System.Collections.Generic;

namespace Capture.Mobile.Shared.ReadModels
{
	public class QuestionResponse_MultipleSelect : QuestionResponse_Base
	{
		public List<Guid> Responses { get; set; }
	}
}
