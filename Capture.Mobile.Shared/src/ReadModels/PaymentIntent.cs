/*
 * Immutable data for starting one payment: id, client secret, request date, currency code, decimal
 * amount and return URL. All fields are readonly, and the constructor stores them unchecked.
 */
using System;

namespace Capture.Mobile.Shared.ReadModels
{
    public class PaymentIntent
    {
        public readonly string Id;
        public readonly string ClientSecret;
        public readonly DateTime PaymentRequestDate;
        public readonly string CurrencyCode;
        public readonly decimal Amount;
        public readonly string ReturnUrl;

        public PaymentIntent(string id, string clientSecret, DateTime paymentRequestDate, string currencyCode, decimal amount, string returnUrl)
        {
            Id = id;
            ClientSecret = clientSecret;
            PaymentRequestDate = paymentRequestDate;
            CurrencyCode = currencyCode;
            Amount = amount;
            ReturnUrl = returnUrl;
        }

    }
}
