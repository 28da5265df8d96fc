/*
 * Read model of one payment: amount, date, mode, provider and its reference, status, commission
 * and note, with the ids of the payment requests it is linked to in a list that starts empty.
 */
using System;
using System.Collections.Generic;
using Capture.Mobile.Shared.Enums;
using WELVOTO.Mobile.Models.Transport;

namespace Capture.Mobile.Shared.ReadModels
{
	public class PaymentSummary : IStatefulItem
	{
		public Guid Id { get; set; }

		public DateTime PaymentDate { get; set; }

		public decimal Amount { get; set; }

		public PaymentMode PaymentMode { get; set; }

		public PaymentProvider PaymentProvider { get; set; }

		public PaymentPersona PaymentPersona { get; set; }

		public string PaymentProviderReference { get; set; }

		public PaymentStatus PaymentStatus { get; set; }

		public string Reference { get; set; }

		public Guid UserId { get; set; }

		public Guid DeviceId { get; set; }

		public decimal Commission { get; set; }

		public string Note { get; set; }

		public List<Guid> PaymentRequestIds { get; set; } = new List<Guid>();
	}
}
