/*
 * Carries one manually recorded payment, tied to a payment request and an organisation member by
 * Guid, as mutable auto-properties with no checks.
 */
using System;
using System.Reactive.Linq;
using WELVOTO.Mobile.Models.Constants;

namespace Capture.Mobile.Services.LocalModels.Payments {
    public class CreateManualPayment {
        public Guid PaymentId { get; set; }

        public DateTime PaymentDate { get; set; }

        public string Reference { get; set; }

        public Guid PaymentRequestId { get; set; }

        public Guid OrganisationMemberId { get; set; }

        public Capture.Mobile.Shared.Enums.PaymentMode PaymentMode { get; set; }

        public string Note { get; set; }
    }
}
