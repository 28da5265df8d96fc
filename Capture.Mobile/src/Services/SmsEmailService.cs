/*
 * Sends an email or an SMS by POSTing the request object on a DefaultHttpClient opened for each
 * call and returns the server's response. Only InvalidOperationException is caught, so other
 * failures reach the caller.
 */
using Capture.Common.Models;
using Capture.Mobile.Services.LocalModels;
using WELVOTO.Mobile.Core.Extensions;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Capture.Mobile.Services
{
    public class SmsEmailService : ISmsEmailService
    {
        public async Task<EmailResponse> SendEmail(SendEmailRequest sendEmailRequest)
        {
            // A caught failure returns null here, unlike SendSms.
            EmailResponse response = null;

            string url = TypedAppConfig.Current.BaseApiUrl + "smsemail/SendEmail";

            using (var client = new DefaultHttpClient())
            {
                try
                {

                    response = await client.GetAsync<EmailResponse, SendEmailRequest>(url, HttpMethod.Post, sendEmailRequest);
                }
                catch (InvalidOperationException)
                {
                }
            }

            return response;
        }

        public async Task<SmsResponse> SendSms(SendSmsRequest sendSmsRequest)
        {
            // Starting from a new SmsResponse means a caught InvalidOperationException returns
            // this empty object rather than null, so callers must inspect its contents to detect a
            // failure.
            SmsResponse response = new SmsResponse();

            string url = TypedAppConfig.Current.BaseApiUrl + "smsemail/SendSms";

            using (var client = new DefaultHttpClient())
            {
                try
                {

                    response = await client.GetAsync<SmsResponse, SendSmsRequest>(url, HttpMethod.Post, sendSmsRequest);
                }
                catch (InvalidOperationException)
                {
                }
            }

            return response;
        }
    }
}
