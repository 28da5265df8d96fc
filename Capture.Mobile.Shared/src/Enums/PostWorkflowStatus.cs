/*
 * Post workflow stages with fixed, gapped values: Draft is 0, AwaitingApproval 5 and Published 10,
 * then the rest run 20 to 27.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum PostWorkflowStatus
	{
		Draft = 0,
		AwaitingApproval = 5,
		Published = 10,
		Archived = 20,
		ActionRequired = 21,
		AwaitingConversion = 22,
		DeletedByCredentialOwnerWhenProxyPost = 23,
		Disapproved = 24,
		FeedbackReceived = 25,
		NoLongerRequired = 26,
		Unknown = 27
    }
}
