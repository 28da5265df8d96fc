using System.Threading.Tasks;
using WELVOTO.Mobile.Core.Models;

namespace WELVOTO.Mobile.Core.DependencyServices
{
    /// <summary>
    /// Stripe payments with strong customer authentication: a card becomes a payment method, and
    /// a payment intent is confirmed with it, possibly asking for a redirect.
    /// </summary>
    public interface ISCAStripeHelper
    {
        Task<PaymentMethod> CreatePaymentMethod(string stripeKey, string cardNumber, int expMonth, int expYear, string cvc, string forename, string surname, string addressOne, string addressTwo, string townOrCity, string postCode);

        Task<PaymentIntentNextAction> ConfirmPayment(string stripeKey, string paymentIntentReference, string clientSecret, string paymentMethodReference, bool storeCard, string returnUrl);
    }
}
