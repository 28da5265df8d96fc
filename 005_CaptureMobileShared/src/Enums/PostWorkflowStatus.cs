namespace Capture.Mobile.Shared.Enums
{
	/// <summary>
	/// The values are spaced 0, 5, 10 and 20, which keeps ordered comparisons working and leaves
	/// room to add states in between.
	/// </summary>
	public enum PostWorkflowStatus
	{
		Draft = 0,
		AwaitingApproval = 5,
		Published = 10,
		Archived = 20
    }
}
