/*
 * Schedule for a payment request tied to one persona, given by a type and an id. It holds a
 * description, notes, message, currency sign, amount, itemised costs, and recurrence as a payment
 * count, interval, remaining count and next due date.
 */
using Capture.Mobile.Shared.Enums;
using System;
using System.Collections.Generic;
using WELVOTO.Mobile.Models.Transport;

namespace Capture.Mobile.Shared.ReadModels
{
    public class PaymentRequestSchedule : IStatefulItem
    {
        public Guid Id { get; set; }
        public PaymentPersona PersonaType { get; set; }
        public Guid PersonaId { get; set; }
        public DateTime DateCreated { get; set; }
        public string Description { get; set; }
        public string Notes { get; set; }
        public string Message { get; set; }
        public string CurrencySign { get; set; }
        public decimal Amount { get; set; }
        /// <summary>
        /// Each item pairs a name with an amount. Amount is stored on its own and is not summed
        /// from these pairs.
        /// </summary>
        public List<KeyValuePair<string,decimal>> ItemisedCosts { get; set; }
        public int NumberofRecurringPayments { get; set; }
        public PaymentInterval RecurringPaymentInterval { get; set; }
        public int NumberOfRemainingPayments { get; set; }
        public DateTime NextPaymentDueDate { get; set; }
    }
}
