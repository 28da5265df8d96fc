using System;
using System.Collections.Generic;
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Shared.ReadModels
{
	public class Question_MultipleSelect : IQuestion
	{
		public Guid QuestionId { get; set; }
		public QuestionType QuestionType { get; set; }
		public string QuestionText { get; set; }

		/// <summary>
		/// A bound on how many options may be chosen.
		/// </summary>
		public int MaximumSelectableOptions { get; set; }
		public int MinimumSelectableOptions { get; set; }

		/// <summary>
		/// These list of options are used for both Multiple Choice and Multiple Select
		/// </summary>
		public List<QuestionOptionModel> Options { get; set; } = new List<QuestionOptionModel>();
	}
}
