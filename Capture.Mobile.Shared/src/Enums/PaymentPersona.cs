/*
 * Who a payment concerns: None is 0, then member, proxy and organisation.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum PaymentPersona
	{
		None = 0,
		OrganisationMember = 1,
		Proxy = 2,
		Organisation = 3
	}
}
