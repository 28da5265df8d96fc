/*
 * Creates photo books and lists them through the API, either across the organisation or for one
 * order, with each call on its own DefaultHttpClient. Creation lets every exception reach the
 * caller, while the two list methods swallow all exceptions and return null instead.
 */
using Capture.Mobile.Services.LocalModels.PhotoBook;
using Capture.Mobile.Shared.ReadModels;
using WELVOTO.Mobile.Core.Extensions;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Capture.Mobile.Services
{
    public class PhotoBookService : IPhotoBookService
    {
        /// <summary>
        /// A server error comes back as an exception whose message is its code (Member.NotFound), which
        /// the caller names to the user.
        /// </summary>
        public async Task<List<CreatePhotoBookResponse>> CreatePhotoBook(CreateNewPhotoBook createPhotoBook)
        {
            // With no try block here, this null is returned only if the client itself yields null,
            // and failed requests throw out of the method.
            List < CreatePhotoBookResponse> response = null;

            string url = TypedAppConfig.Current.BaseApiUrl + "photobook/createphotobook";

            using (var client = new DefaultHttpClient())
            {
                response = await client.GetAsync<List<CreatePhotoBookResponse>, CreateNewPhotoBook>(url, HttpMethod.Post, createPhotoBook);
            }

            return response;
        }

        public async Task<List<PhotoBookDetail>> GetPhotoBooks()
        {
            // Any exception leaves this null, which separates a failed request from an empty list
            // the server returns.
            List<PhotoBookDetail> response = null;

            string url = TypedAppConfig.Current.BaseApiUrl + "photobook/listorganisationphotobooks";

            using (var client = new DefaultHttpClient())
            {
                try
                {

                    response = await client.GetAsync<List<PhotoBookDetail>>(url, HttpMethod.Get);
                }
                catch (Exception)
                {
                }
            }

            return response;
        }

        public async Task<List<PhotoBookDetail>> ListOrderPhotoBooks(Guid orderId)
        {
            List<PhotoBookDetail> response = null;

            string url = TypedAppConfig.Current.BaseApiUrl + "photobook/listorderphotobooks/{0}";

            using (var client = new DefaultHttpClient())
            {
                try
                {

                    // orderId fills {0}, and as with GetPhotoBooks, a failure returns null rather
                    // than an empty list.
                    response = await client.GetAsync<List<PhotoBookDetail>>(url, HttpMethod.Get, orderId.ToString());
                }
                catch (Exception)
                {
                }
            }

            return response;
        }
    }
}
