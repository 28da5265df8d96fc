/*
 * Wraps the Stripe .NET library behind the ISCAStripeHelper interface, registered as a
 * Xamarin.Forms dependency, so shared code can create card payment methods and confirm payment
 * intents. Both methods write the key into the static StripeConfiguration.ApiKey before calling
 * Stripe, so that setting is shared process-wide and the most recent call decides which key is in
 * use. CreatePaymentMethod turns raw card and billing fields into a Stripe payment method and
 * returns its id with a readable label. ConfirmPayment confirms an intent with such a method and
 * reports what the customer must do next.
 */
using System;
using System.Threading.Tasks;
using WELVOTO.Mobile.Core.DependencyServices;
using WELVOTO.Mobile.Core.Models;
using Stripe_27_24_0;

[assembly: Xamarin.Forms.Dependency(typeof(WELVOTO.Mobile.DroidSCA.DependencyServicesImpl.SCAStripeServiceImpl))]
namespace WELVOTO.Mobile.DroidSCA.DependencyServicesImpl
{
    public class SCAStripeServiceImpl : ISCAStripeHelper
    {
        public async Task<WELVOTO.Mobile.Core.Models.PaymentMethod> CreatePaymentMethod(string stripeKey, string cardNumber, int expMonth, int expYear, string cvc, string forename, string surname, string addressOne, string addressTwo, string townOrCity, string postCode)
        {
            StripeConfiguration.ApiKey = stripeKey;

            var options = new PaymentMethodCreateOptions
            {
                Card = new PaymentMethodCardCreateOptions
                {
                    Number = cardNumber,
                    ExpMonth = expMonth,
                    ExpYear = expYear,
                    Cvc = cvc,
                },
                BillingDetails = new BillingDetailsOptions
                {
                    Name = forename + " " + surname,
                    Address = new AddressOptions
                    {
                        Line1 = addressOne,
                        Line2 = addressTwo,
                        City = townOrCity,
                        Country = "GB",
                        PostalCode = postCode
                    }
                },
                Type = "card"
            };

            Stripe_27_24_0.PaymentMethod paymentMethod;

            try
            {
                var service = new PaymentMethodService();
                paymentMethod = service.Create(options);

                // Success needs a returned object with a non-empty Id; the description reads like
                // "visa card ending 4242", built from the card brand and last four digits.
                if (paymentMethod != null && !String.IsNullOrEmpty(paymentMethod.Id))
                {
                    return new WELVOTO.Mobile.Core.Models.PaymentMethod
                    {
                        Id = paymentMethod.Id,
                        Description = paymentMethod.Card.Brand + " card ending " + paymentMethod.Card.Last4
                    };
                } else
                {
                    throw new Exception("Failed to create payment method");
                }
            } catch (Exception) {
                // Any failure, including the exception thrown just above, reaches the caller as
                // the same generic message, so Stripe's own error detail is not passed on.
                throw new Exception("Failed to create payment method");
            }
        }

        public async Task<WELVOTO.Mobile.Core.Models.PaymentIntentNextAction> ConfirmPayment(string stripeKey, string paymentIntentReference, string clientSecret, string paymentMethodReference, bool storeCard, string returnUrl)
        {
            StripeConfiguration.ApiKey = stripeKey;

            var paymentIntentService = new PaymentIntentService();

            Stripe_27_24_0.PaymentIntent confirmedPaymentIntent;

            var options = new PaymentIntentConfirmOptions {
                ClientSecret = clientSecret,
                PaymentMethodId = paymentMethodReference,
                SavePaymentMethod = storeCard,
                ReturnUrl = returnUrl
            };

            if(storeCard)
            {
                options.SavePaymentMethod = true;
            }

            // Exceptions from ConfirmAsync reach the caller unchanged, unlike in
            // CreatePaymentMethod.
            confirmedPaymentIntent = await paymentIntentService.ConfirmAsync(paymentIntentReference, options);

            // When Stripe returns no next action, Type becomes "none" and both URLs stay null.
            return new WELVOTO.Mobile.Core.Models.PaymentIntentNextAction
            {
                Type = confirmedPaymentIntent.NextAction?.Type ?? "none",
                RedirectToUrl = confirmedPaymentIntent.NextAction?.RedirectToUrl?.Url,
                ReturnUrl = confirmedPaymentIntent.NextAction?.RedirectToUrl?.ReturnUrl,
            };
        }
    }
}
