/*
 * Reply to a freeform question, holding the answer as text.
 */
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Shared.ReadModels
{
	public class QuestionResponse_Freeform : QuestionResponse_Base
	{
		public string ResponseText { get; set; }
	}
}
