/*
 * A concrete recurring payment request for a list of organisation member ids. Unlike the one-off
 * member request, its OrganisationMemberIds is a plain auto-property with no change notification.
 */
using Capture.Mobile.Shared.Enums;
using System;
using System.Collections.Generic;

namespace Capture.Mobile.Services.LocalModels.Payments
{
    public class CreateRecurringPaymentRequestForMembers: CreateRecurringPaymentRequest
    {
        public List<Guid> OrganisationMemberIds { get; set; }

        public CreateRecurringPaymentRequestForMembers(string description, DateTime datePaymentDue, decimal amount, string notes, int numberofRecurringPayments, PaymentInterval recurringPaymentInterval, int recurringPaymentReminderBeforeDays, List<Guid> organisationMemberIds, List<KeyValuePair<string, decimal>> itemisedCosts, string message) : base(description, datePaymentDue, amount, notes, numberofRecurringPayments, recurringPaymentInterval, recurringPaymentReminderBeforeDays,itemisedCosts,message)
        {
            // The list is stored as passed, so null or empty is accepted and later edits by the
            // caller are visible here.
            OrganisationMemberIds = organisationMemberIds;
        }
    }
}
