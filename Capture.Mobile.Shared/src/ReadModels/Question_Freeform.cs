/*
 * Question answered with free text, identified by id and tagged with its type.
 */
using System;
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Shared.ReadModels
{
	public class Question_Freeform : IQuestion
	{
		public Guid QuestionId { get; set; }
		public QuestionType QuestionType { get; set; }
		public string QuestionText { get; set; }
	}
}
