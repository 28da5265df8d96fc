namespace WELVOTO.Mobile.Core.DependencyServices
{
    /// <summary>
    /// Turns card details into a Stripe card token; hasError is set when the card is refused.
    /// </summary>
    public interface IStripeHelper
    {
        string CreateToken(string cardNumber, int expMonth, int expYear, string cvc, string publishableKey, ref bool hasError);
    }
}
