/*
 * Read model of a payment record tied to a persona, keeping the ids of its payment requests in a
 * list that starts empty rather than null.
 */
using System;
using System.Collections.Generic;
using Capture.Mobile.Shared.Enums;
using WELVOTO.Mobile.Models.Transport;

namespace Capture.Mobile.Shared.ReadModels
{
	public class PaymentItem : IStatefulItem
	{
		public Guid Id { get; set; }

		public PaymentPersona PersonaType { get; set; }

		// This is using ProxyId thus far
		public Guid PersonaId { get; set; }

		public DateTime DateCreated { get; set; }

		public string Description { get; set; }

		public List<Guid> PaymentRequestIds { get; set; } = new List<Guid>();
	}
}
