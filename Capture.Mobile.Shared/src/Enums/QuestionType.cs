/*
 * Question answer formats, from Freeform at 0 through Numeric at 4.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum QuestionType
	{
		Freeform = 0,
		YesNo = 1,
		MultipleChoice = 2,
		MultipleSelect = 3,
        Numeric = 4
	}
}
