using System;
using System.Collections.Generic;
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Shared.ReadModels
{
	public class Question_MultipleChoice : IQuestion
	{
		public Guid QuestionId { get; set; }
		public QuestionType QuestionType { get; set; }
		public string QuestionText { get; set; }

		/// <summary>
		/// These list of options are used for both Multiple Choice and Multiple Select
		/// </summary>
		public List<QuestionOptionModel> Options { get; set; } = new List<QuestionOptionModel>();
	}
}
