/*
 * Pairs a payment method's identifier with its description text.
 */
using System;

namespace WELVOTO.Mobile.Core.Models
{
    public class PaymentMethod
    {
        public String Id { get; set; }

        public String Description { get; set; }
    }
}
