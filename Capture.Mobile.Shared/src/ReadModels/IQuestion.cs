/*
 * Minimal question shape: an id, an answer format and text, all settable.
 */
using System;
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Shared.ReadModels
{
	public interface IQuestion
	{
		Guid QuestionId { get; set; }
		QuestionType QuestionType { get; set; }
		string QuestionText { get; set; }
	}
}
