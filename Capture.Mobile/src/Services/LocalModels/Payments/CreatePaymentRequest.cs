/*
 * Holds the shared details of a payment request in readonly fields that the constructor sets once.
 * The document's concrete request types derive from it and add either recipients or recurrence
 * settings.
 */
using System;
using System.Collections.Generic;

namespace Capture.Mobile.Services.LocalModels.Payments
{
    public abstract class CreatePaymentRequest
    {
        public readonly string Description;
        public readonly DateTime DatePaymentDue;
        public readonly decimal Amount;
        public readonly string Notes;
        /// <summary>
        /// The readonly modifier only fixes the reference. The constructor stores the caller's own
        /// list, so later edits to that list show through here.
        /// </summary>
        public readonly List<KeyValuePair<string,decimal>> ItemisedCosts;
        public readonly string Message;

        public CreatePaymentRequest(string description, DateTime datePaymentDue, decimal amount, string notes, List<KeyValuePair<string, decimal>> itemisedCosts, string message)
        {
            Description = description;
            DatePaymentDue = datePaymentDue;
            Amount = amount;
            Notes = notes;
            ItemisedCosts = itemisedCosts;
            Message = message;
        }
    }
}
