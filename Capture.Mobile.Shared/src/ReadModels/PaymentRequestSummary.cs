/*
 * Read model of a request for payment: amount, optional due date, itemised costs, recurrence
 * settings and commission terms, plus the ids of payments linked to it in a list that starts
 * empty.
 */
using System;
using System.Collections.Generic;
using Capture.Mobile.Shared.Enums;
using WELVOTO.Mobile.Models.Transport;

namespace Capture.Mobile.Shared.ReadModels
{
	public class PaymentRequestSummary : IStatefulItem
	{
		public Guid Id { get; set; }

		public string Description { get; set; }

		public DateTime DateCreated { get; set; }

		public DateTime? DatePaymentDue { get; set; }

		public decimal Amount { get; set; }

		public string Notes { get; set; }

		/// <summary>
		/// Unlike PaymentIds, ItemisedCosts has no initialiser, so it is null until assigned; each
		/// pair holds a string key and a decimal cost.
		/// </summary>
		public List<KeyValuePair<string, decimal>> ItemisedCosts { get; set; }

		public List<Guid> PaymentIds { get; set; } = new List<Guid>();

		public bool PaymentInProgress { get; set; }

		public bool RecurringPayment { get; set; }

		public int NumberofRecurringPayments { get; set; }

		public PaymentInterval RecurringPaymentInterval { get; set; }

		public int RecurringPaymentReminderBeforeDays { get; set; }

		public string Message { get; set; }

		public long? InvoiceId { get; set; }

		public Guid? OrderId { get; set; }

		/// <summary>
		/// Null here is a third state distinct from false, as with the two nullable commission
		/// values below.
		/// </summary>
		public bool? InclusiveOfTransactionFees { get; set; }

		public decimal? CommissionPercent { get; set; }

		public decimal? CommissionAdditionalFixedAmount { get; set; }
	}
}
