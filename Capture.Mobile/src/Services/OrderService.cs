/*
 * Wraps the order endpoints of the API: listing, reading, creating, addressing, paying for and
 * finalising orders. Each method appends its relative path to the configured base URL, opens its
 * own DefaultHttpClient for the single request, and maps failure to a default value (an empty
 * list, null or false) instead of throwing. ListOrders catches only InvalidOperationException; the
 * other five methods swallow every exception, so a false or null result carries no reason for the
 * failure.
 */
using Capture.Mobile.Services.LocalModels;
using Capture.Mobile.Services.LocalModels.PhotoBook;
using Capture.Mobile.Shared.ReadModels;
using WELVOTO.Mobile.Core.Extensions;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Capture.Mobile.Services
{
    public class OrderService : IOrderService
    {
        public async Task<List<OrderDetail>> ListOrders()
        {
            // A caught InvalidOperationException leaves this empty list as the result, and other
            // exception types propagate to the caller.
            List<OrderDetail> response = new List<OrderDetail>();

            string url = TypedAppConfig.Current.BaseApiUrl + "order/listorders";

            using (var client = new DefaultHttpClient())
            {
                try
                {

                    response = await client.GetAsync<List<OrderDetail>>(url, HttpMethod.Get);
                }
                catch (InvalidOperationException)
                {
                }
            }

            return response;
        }

        public async Task<bool> CreateOrder(CreateNewOrder newOrder)
        {
            bool success = false;

            string url = TypedAppConfig.Current.BaseApiUrl + "order/createorder";

            using (var client = new DefaultHttpClient())
            {
                try
                {

                    // The Guid the server replies with is discarded, so success only means the
                    // POST completed without throwing, not anything the reply contains.
                    await client.GetAsync<Guid, CreateNewOrder>(url, HttpMethod.Post, newOrder);
                    success = true;
                }
                catch (Exception)
                {
                }
            }

            return success;
        }

        public async Task<bool> AddAddressForOrder(Guid orderId, CreateAddress address)
        {
            bool success = false;

            string url = TypedAppConfig.Current.BaseApiUrl + "order/addaddressfororder/{0}";

            using (var client = new DefaultHttpClient())
            {
                try
                {

                    // success reflects the bool in the reply.
                    success = await client.GetAsync<bool, CreateAddress>(url, HttpMethod.Post, address, orderId.ToString());
                }
                catch (Exception)
                {
                }
            }

            return success;
        }

        public async Task<bool> PayForOrder(Guid organisationId, Guid orderId, string paymentDescription)
        {
            bool success = false;

            // organisationId fills {0} and orderId fills {1}, and success is the bool the server
            // returns, staying false if any exception is thrown.
            string url = TypedAppConfig.Current.BaseApiUrl + "order/{0}/payfororder/{1}";

            using (var client = new DefaultHttpClient())
            {
                try
                {

                    success = await client.GetAsync<bool>(url, HttpMethod.Post, organisationId.ToString(), orderId.ToString(), paymentDescription);
                }
                catch (Exception)
                {
                }
            }

            return success;
        }

        public async Task<OrderDetail> GetOrder(Guid orderId)
        {
            string url = TypedAppConfig.Current.BaseApiUrl + "order/{0}/getorder";
            // Any exception leaves this null, so a null result is the only sign that the order
            // could not be read.
            OrderDetail response = null;

            using (var client = new DefaultHttpClient())
            {
                try
                {

                    response = await client.GetAsync<OrderDetail>(url, HttpMethod.Get, orderId.ToString());
                }
                catch (Exception)
                {
                }
            }

            return response;
        }

        public async Task<PaymentIntent> FinaliseOrder(Guid orderId, string paymentDescription)
        {
            PaymentIntent intent = null;

            // Returns the server's PaymentIntent, or null when any exception occurs, and the
            // description travels in the query string of this POST.
            string url = TypedAppConfig.Current.BaseApiUrl + "order/{0}/finaliseorder?paymentDescription={1}";

            using (var client = new DefaultHttpClient())
            {
                try
                {

                    // orderId fills {0} and paymentDescription {1}.
                    intent = await client.GetAsync<PaymentIntent>(url, HttpMethod.Post, orderId.ToString(), paymentDescription);
                }
                catch (Exception)
                {
                }
            }

            return intent;
        }
    }
}
