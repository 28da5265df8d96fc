// Stand-in for the Stripe client that the Android payment code is built against (Stripe.net 27.24, renamed
// Stripe_27_24_0; billing, so it is not rebuilt). It reaches no payment service and answers declined: creating a
// payment method and confirming a payment intent both fail with a StripeException, unless a test's own call has
// set StandIn.Pays, when the card is taken and the payment goes through; it asks for the bank's authorisation (a redirect
// to StandIn.AuthorisationPage) only when a test has set that page too.
using System;
using System.Threading.Tasks;

namespace Stripe_27_24_0
{
    /// <summary>Only tests set this; the app never does.</summary>
    public static class StandIn
    {
        public static bool Pays { get; set; }

        /// <summary>The bank's page where the card's holder authorises a payment; only tests set it.</summary>
        public static string AuthorisationPage { get; set; }
    }

    public static class StripeConfiguration
    {
        public static string ApiKey { get; set; }
    }

    public class StripeException : Exception
    {
        public StripeException(string message) : base(message)
        {
        }
    }

    public class AddressOptions
    {
        public string Line1 { get; set; }
        public string Line2 { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string PostalCode { get; set; }
    }

    public class BillingDetailsOptions
    {
        public string Name { get; set; }
        public AddressOptions Address { get; set; }
    }

    public class PaymentMethodCardCreateOptions
    {
        public string Number { get; set; }
        public int? ExpMonth { get; set; }
        public int? ExpYear { get; set; }
        public string Cvc { get; set; }
    }

    public class PaymentMethodCreateOptions
    {
        public PaymentMethodCardCreateOptions Card { get; set; }
        public BillingDetailsOptions BillingDetails { get; set; }
        public string Type { get; set; }
    }

    public class PaymentMethodCard
    {
        public string Brand { get; set; }
        public string Last4 { get; set; }
    }

    public class PaymentMethod
    {
        public string Id { get; set; }
        public PaymentMethodCard Card { get; set; }
    }

    public class PaymentMethodService
    {
        public PaymentMethod Create(PaymentMethodCreateOptions options)
        {
            Charge();
            var number = options.Card.Number ?? "";
            var brand = number.StartsWith("4") ? "visa" : number.StartsWith("5") ? "mastercard" : number.StartsWith("3") ? "amex" : "unknown";
            return new PaymentMethod
            {
                Id = "pm_" + Guid.NewGuid().ToString("N"),
                Card = new PaymentMethodCard { Brand = brand, Last4 = number.Length > 4 ? number.Substring(number.Length - 4) : number }
            };
        }

        internal static void Charge()
        {
            if (string.IsNullOrEmpty(StripeConfiguration.ApiKey))
            {
                throw new StripeException("No API key provided.");
            }
            if (!StandIn.Pays)
            {
                throw new StripeException("Your card was declined.");
            }
        }
    }

    public class PaymentIntentConfirmOptions
    {
        public string ClientSecret { get; set; }
        public string PaymentMethodId { get; set; }
        public bool? SavePaymentMethod { get; set; }
        public string ReturnUrl { get; set; }
    }

    public class PaymentIntentNextActionRedirectToUrl
    {
        public string Url { get; set; }
        public string ReturnUrl { get; set; }
    }

    public class PaymentIntentNextAction
    {
        public string Type { get; set; }
        public PaymentIntentNextActionRedirectToUrl RedirectToUrl { get; set; }
    }

    public class PaymentIntent
    {
        public string Id { get; set; }
        public PaymentIntentNextAction NextAction { get; set; }
    }

    public class PaymentIntentService
    {
        public Task<PaymentIntent> ConfirmAsync(string id, PaymentIntentConfirmOptions options)
        {
            PaymentMethodService.Charge();
            var authorise = StandIn.AuthorisationPage == null ? null : new PaymentIntentNextAction
            {
                Type = "redirect_to_url",
                RedirectToUrl = new PaymentIntentNextActionRedirectToUrl { Url = StandIn.AuthorisationPage, ReturnUrl = options.ReturnUrl }
            };
            return Task.FromResult(new PaymentIntent { Id = id, NextAction = authorise });
        }
    }
}
