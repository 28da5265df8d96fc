/*
 * Email change request outcomes; Approved and Rejected take 1 and 2 implicitly.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum EmailChangeRequestStatus
	{
		Pending = 0,
		Approved,
		Rejected
	}
}
