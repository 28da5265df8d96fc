/*
 * Report progress states; Processing is 5, placed after Cancelled rather than between Pending and
 * Completed.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum ReportStatus
	{
		Requested = 0,
		Completed = 1,
		Pending = 2,
		Failed = 3,
		Cancelled = 4,
        Processing = 5
	}
}
