/*
 * List-row form of a payment request: it shares the amount, cost and commission fields of
 * PaymentRequestSummary but adds the owning persona and the request's status, and has no
 * recurrence settings or payment ids.
 */
using System;
using System.Collections.Generic;
using Capture.Mobile.Shared.Enums;
using WELVOTO.Mobile.Models.Transport;

namespace Capture.Mobile.Shared.ReadModels
{
	public class PaymentRequestSummaryItem : IStatefulItem
	{
		public Guid Id { get; set; }

		public PaymentPersona PersonaType { get; set; }

		// This is using ProxyId thus far
		public Guid PersonaId { get; set; }

		public string Description { get; set; }

		public DateTime DateCreated { get; set; }

		public DateTime? DatePaymentDue { get; set; }

		public decimal Amount { get; set; }

		public string Notes { get; set; }

		public PaymentRequestStatus PaymentRequestStatus { get; set; }

		/// <summary>
		/// There is no initialiser here, so ItemisedCosts stays null until it is set.
		/// </summary>
		public List<KeyValuePair<string, decimal>> ItemisedCosts { get; set; }

		public string Message { get; set; }

		public long? InvoiceId { get; set; }

		public Guid? OrderId { get; set; }

		public bool? InclusiveOfTransactionFees { get; set; }

		public decimal? CommissionPercent { get; set; }

		public decimal? CommissionAdditionalFixedAmount { get; set; }
	}
}
