/*
 * Extends the base payment request with recurrence settings: a payment count, a PaymentInterval,
 * and a reminder lead time in days. The class is abstract, so subclasses supply recipients.
 */
using Capture.Mobile.Shared.Enums;
using System;
using System.Collections.Generic;

namespace Capture.Mobile.Services.LocalModels.Payments
{
    public abstract class CreateRecurringPaymentRequest: CreatePaymentRequest
    {
        public readonly int NumberofRecurringPayments;
        public readonly PaymentInterval RecurringPaymentInterval;
        public readonly int RecurringPaymentReminderBeforeDays;

        /// <summary>
        /// Recurrence arguments come between notes and itemisedCosts, unlike the base order, so
        /// positional callers must follow this order. No value is range-checked.
        /// </summary>
        public CreateRecurringPaymentRequest(string description, DateTime datePaymentDue, decimal amount, string notes, int numberofRecurringPayments, PaymentInterval recurringPaymentInterval, int recurringPaymentReminderBeforeDays, List<KeyValuePair<string, decimal>> itemisedCosts, string message) : base(description, datePaymentDue, amount, notes, itemisedCosts, message)
        {
            NumberofRecurringPayments = numberofRecurringPayments;
            RecurringPaymentInterval = recurringPaymentInterval;
            RecurringPaymentReminderBeforeDays = recurringPaymentReminderBeforeDays;
        }
    }
}
