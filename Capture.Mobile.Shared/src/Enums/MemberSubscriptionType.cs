/*
 * Member subscription lengths; Monthly 2 and Annual 3 share SubscriptionType's numbers, so integer
 * casts carry across.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum MemberSubscriptionType
	{
		Annual = 3,
		Monthly = 2
	}
}
