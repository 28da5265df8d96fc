/*
 * Holds the type and URLs of a payment intent's next step.
 */
using System;

namespace WELVOTO.Mobile.Core.Models
{
    public class PaymentIntentNextAction
    {
        public String Type { get; set; }

        public String RedirectToUrl { get; set; }

        public String ReturnUrl { get; set; }
    }
}
