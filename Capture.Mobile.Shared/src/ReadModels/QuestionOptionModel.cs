/*
 * One selectable option of a question: its id and display text.
 */
using System;

namespace Capture.Mobile.Shared.ReadModels
{
	public class QuestionOptionModel
	{
		public Guid OptionId { get; set; }

		public string OptionText { get; set; }
	}
}
