/*
 * Sends payment requests and manual payments to the backend API, and reads organisation and order
 * payment requests, opening a new DefaultHttpClient for each call. Each method catches its
 * request's failure and returns a default: null for a single result, or an empty list for
 * GetOrganisationPaymentRequests. Callers must therefore check the result rather than rely on
 * exceptions. GetOrganisationPaymentRequests catches only InvalidOperationException and lets other
 * exceptions through.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using WELVOTO.Mobile.Core;
using WELVOTO.Mobile.Core.Extensions;

using Capture.Mobile.Services.LocalModels;
using Payments=Capture.Mobile.Services.LocalModels.Payments;
using Capture.Mobile.Shared.ReadModels;

namespace Capture.Mobile.Services
{
    public class PaymentService: IPaymentService
    {
        /// <summary>
        /// Create a payment request for multiple members of an organisation
        /// </summary>
        public async Task<Response> CreatePaymentRequestsForMembers(Payments.CreatePaymentRequestForMembers createPaymentRequest)
        {
            // Stays null when the request throws, which is the only sign of failure the caller
            // gets.
            Response response = null;

            using (var client = new DefaultHttpClient())
            {
                string url = TypedAppConfig.Current.BaseApiUrl + "paymentrequest/members";
                try
                {
                    response = await client.GetAsync<Response, Payments.CreatePaymentRequestForMembers>(url, HttpMethod.Post, createPaymentRequest);
                }
                catch (Exception ex)
                {

                }

            }

            return response;
        }

        /// <summary>
        /// Create a recurring payment request for multiple members of an organisation
        /// </summary>
        public async Task<Response> CreateRecurringPaymentRequestsForMembers(Payments.CreateRecurringPaymentRequestForMembers createPaymentRequest)
        {
            Response response = null;

            using (var client = new DefaultHttpClient())
            {
                string url = TypedAppConfig.Current.BaseApiUrl + "paymentrequest/members/recurring";
                // The recurring variant posts to its own endpoint and handles failure the same
                // way.
                try
                {
                    response = await client.GetAsync<Response, Payments.CreateRecurringPaymentRequestForMembers>(url, HttpMethod.Post, createPaymentRequest);
                }
                catch (Exception ex)
                {

                }

            }

            return response;
        }

        /// <summary>
        /// Get the payment requests for the organisation
        /// </summary>
        public async Task<List<PaymentRequestSummaryItem>> GetOrganisationPaymentRequests()
        {
            var url = TypedAppConfig.Current.BaseApiUrl + "paymentrequest/organisation";
            // Starts as an empty list, so a caught InvalidOperationException returns no items
            // rather than null; any other exception propagates.
            var response = new List<PaymentRequestSummaryItem>();

            using (var client = new DefaultHttpClient())
            {
                try
                {
                    response = await client.GetAsync<List<PaymentRequestSummaryItem>>(url, HttpMethod.Get);
                }
                catch (InvalidOperationException invalidOp)
                {

                }
            }

            return response;
        }

        /// <summary>
        /// Gets a payment request by Payment Request Id (usually via link)
        /// </summary>
        public async Task<PaymentRequestSummary> GetOrderPaymentRequest(Guid paymentRequestId)
        {
            // The payment request id is passed for the {0} placeholder; the result is null if the
            // request fails.
            string url = TypedAppConfig.Current.BaseApiUrl + "payment/getorderpaymentrequest/{0}";
            PaymentRequestSummary response = null;

            using (var client = new DefaultHttpClient())
            {
                try
                {
                    response = await client.GetAsync<PaymentRequestSummary>(url, HttpMethod.Get, paymentRequestId.ToString());
                }
                catch (Exception ex)
                {
                }
            }

            return response;
        }

        /// <summary>
        /// Create a payment for a member
        /// </summary>
        public async Task<Response> CreateManualPaymentForMember(Payments.CreateManualPayment createPayment)
        {
            Response response = null;

            using (var client = new DefaultHttpClient())
            {
                // A thrown request leaves the result null, as in CreatePaymentRequestsForMembers.
                string url = TypedAppConfig.Current.BaseApiUrl + "payment/memberManualPayment";
                try
                {
                    response = await client.GetAsync<Response, Payments.CreateManualPayment>(url, HttpMethod.Post, createPayment);
                }
                catch (Exception ex)
                {
                }
            }

            return response;
        }


    }
}
