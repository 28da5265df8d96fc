/*
 * Payment providers: None is 0, Stripe is 1 and Atom is 2.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum PaymentProvider
	{
		None = 0,
		Stripe = 1,
        Atom = 2
	}
}
