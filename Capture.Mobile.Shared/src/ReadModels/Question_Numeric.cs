/*
 * Question answered with an integer, carrying a minimum and maximum that are stored as set and not
 * compared here.
 */
using System;
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Shared.ReadModels
{
	public class Question_Numeric : IQuestion
	{
		public Guid QuestionId { get; set; }
		public QuestionType QuestionType { get; set; }
		public string QuestionText { get; set; }

		public int MinimumValue { get; set; }
		public int MaximumValue { get; set; }
	}
}
