/*
 * Reply to a numeric question, holding the answer as an integer.
 */
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Shared.ReadModels
{
	public class QuestionResponse_Numeric : QuestionResponse_Base
	{
		public int ResponseValue { get; set; }
	}
}
