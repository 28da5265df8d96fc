/*
 * Message sender roles: NotSpecified is 0, then Proxy, Employee and SeniorEmployee.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum MessageUserType
	{
		NotSpecified = 0,
		Proxy = 1,
		Employee = 2,
		SeniorEmployee = 3,
	}
}
