/*
 * Reply to a yes/no question, holding the answer as a boolean.
 */
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Shared.ReadModels
{
	public class QuestionResponse_YesNo : QuestionResponse_Base
	{
		public bool ResponseValue { get; set; }
	}
}
