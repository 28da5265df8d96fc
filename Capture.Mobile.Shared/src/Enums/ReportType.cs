/*
 * Report kinds numbered 1 to 5; no member is 0.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum ReportType
	{
		ClassReport = 1,
		CurriculumReport = 2,
		ChildObservationParentReport = 3,
		ChildObservationTeacherReport = 4,
		ChildProgressReport = 5
	}
}
