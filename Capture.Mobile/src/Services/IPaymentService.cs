/*
 * Declares creation of one-off, recurring and manual member payments, plus reading payment
 * requests for the organisation or by id.
 */
using Capture.Mobile.Services.LocalModels.Payments;
using Capture.Mobile.Shared.ReadModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Capture.Mobile.Services
{
	public interface IPaymentService
	{
		/// <summary>
		/// All three create methods return a Response rather than a new id.
		/// </summary>
		Task<Response> CreatePaymentRequestsForMembers(CreatePaymentRequestForMembers createPaymentRequest);
		Task<Response> CreateRecurringPaymentRequestsForMembers(CreateRecurringPaymentRequestForMembers createPaymentRequest);
		Task<List<PaymentRequestSummaryItem>> GetOrganisationPaymentRequests();
		Task<PaymentRequestSummary> GetOrderPaymentRequest(Guid paymentRequestId);
		Task<Response> CreateManualPaymentForMember(CreateManualPayment createPayment);
	}
}
