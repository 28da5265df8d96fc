/*
 * Group kinds: Standard at 0 is the default, then AllEmployees and MemberKeyWorkers.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum GroupType
	{
		Standard = 0,
		AllEmployees = 1,
        MemberKeyWorkers = 2
	}
}
