/*
 * Report filter keys numbered 1 to 7; no member is 0.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum ReportFilterType
	{
		StartDate = 1,
		EndDate = 2,
		ChildId = 3,
		CurriculumId = 4,
		Class = 5,
		Curriculum = 6,
        PostIds = 7
	}
}
