/*
 * Wraps HttpClient with JSON request helpers for the server API, a multipart file upload with
 * progress reporting, and the default identity headers. There are two send paths. PostOrPutAsync
 * and the first GetAsync go through RequestAsync, which throws on any non-success status, while
 * the GetAsync overloads that take an HttpMethod go through GetResponseAsync, which returns the
 * raw response and leaves error handling to GetResult. Both paths format the URL with
 * AddUrlParameters, attach either the default headers or a caller's dictionary, and set
 * client.Timeout before sending, so the latest call's timeout stays on the shared client.
 * UploadFilesAsync reports progress, completion and failure to RestTaskProcessor.Instance.
 */
using WELVOTO.Mobile.Core.DependencyServices;
using WELVOTO.Mobile.Core.Services;
using WELVOTO.Mobile.Core.Services.Models;
using WELVOTO.Mobile.Core.State;
using WELVOTO.Mobile.Models.Transport;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Version.Plugin;
using Xamarin.Forms;

namespace WELVOTO.Mobile.Core.Extensions
{
    public static class HttpClientExtensions
    {
        /// <summary>
        /// Resolved once through the Xamarin.Forms DependencyService when the class is first used;
        /// UploadFilesAsync uses it to check for and open local files.
        /// </summary>
        private static readonly IImageHelper _imageHelper = DependencyService.Get<IImageHelper>();

        /// <summary>
        /// The helpers pick these per call: 30 seconds for plain requests, 90 seconds for the
        /// device-id GetAsync overload, 5 minutes for PostOrPutAsync, and 86400 seconds (24 hours)
        /// for uploads.
        /// </summary>
        public static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(30);
        public static readonly TimeSpan LongTimeout = TimeSpan.FromSeconds(90);
        public static readonly TimeSpan SyncTimeout = TimeSpan.FromMinutes(5);
        public static readonly TimeSpan FileUploadTimeout = TimeSpan.FromSeconds(86400);

        public static async Task<TResponseData> GetAsync<TResponseData>(this HttpClient client, string url, params string[] urlParameters)
        {

            // Goes through RequestAsync, so a non-success status throws before GetResult runs.
            // GetResult then deserializes only a 200 response with a JSON media type and returns
            // default otherwise.
            var response = await client.RequestAsync(url: url, method: HttpMethod.Get, jsonData: null, headers: null, timeout: DefaultTimeout, urlParameters: urlParameters);
            return await GetResult<TResponseData>(response: response);
        }


        public static async Task PostOrPutAsync(this HttpClient client, string url, HttpMethod method, params string[] urlParameters)
        {
            await client.PostOrPutAsync(url: url, method: method, jsonData: null, headers: null, urlParameters: urlParameters);
        }

        public static async Task PostOrPutAsync<TInputData>(this HttpClient client, string url, HttpMethod method, TInputData input, params string[] urlParameters)
        {
            // JsonConvert serializes a null input to the text "null", which is not empty, so a
            // body is still sent.
            var jsonData = JsonConvert.SerializeObject(input);
            await client.PostOrPutAsync(url: url, method: method, jsonData: jsonData, headers: null, urlParameters: urlParameters);
        }

        /// <summary>
        /// A non-null headers dictionary replaces the default headers entirely; pass null to get
        /// GetDefaultHeaders instead.
        /// </summary>
        public static async Task PostOrPutAsync(this HttpClient client, string url, HttpMethod method, string jsonData, Dictionary<string, string> headers, params string[] urlParameters)
        {
            await client.RequestAsync(url: url, method: method, jsonData: jsonData, headers: headers, timeout: SyncTimeout, urlParameters: urlParameters);
        }


        public static async Task<TResponseData> PostOrPutAsync<TResponseData, TInputData>(this HttpClient client, string url, HttpMethod method, TInputData input, params string[] urlParameters)
        {
            var jsonData = JsonConvert.SerializeObject(input);
            var response = await client.RequestAsync(url: url, method: method, jsonData: jsonData, headers: null, timeout: SyncTimeout, urlParameters: urlParameters);
            return await GetResult<TResponseData>(response: response);
        }

        /// <summary>
        /// Formats the URL, attaches headers and an optional JSON body, sends the request, and
        /// turns any non-success status into an exception. Every failure leaves as
        /// InvalidOperationException carrying the inner message, including timeouts, which
        /// HttpClient reports as TaskCanceledException.
        /// </summary>
        private static async Task<HttpResponseMessage> RequestAsync(this HttpClient client,
                                                                     string url,
                                                                     HttpMethod method,
                                                                     string jsonData,
                                                                     Dictionary<string, string> headers,
                                                                     TimeSpan? timeout = null,
                                                                     params string[] urlParameters)
        {
            url = AddUrlParameters(url, urlParameters);
            var request = new HttpRequestMessage(method, url);
            if (headers == null)
            {
                AddDefaultHeaders(request);
            }
            else
            {
                AddHeaders(request, headers);
            }



            // Null or empty jsonData sends the request without content.
            if (!String.IsNullOrEmpty(jsonData))
            {
                StringContent data;

                data = new StringContent(jsonData, Encoding.UTF8, "application/json");
                request.Content = data;
            }

            // Timeout belongs to the client, not the request, so it is set again on every call.
            client.Timeout = timeout ?? DefaultTimeout;
            HttpResponseMessage response;
            try
            {
                response = await client.SendAsync(request);
                if (!response.IsSuccessStatusCode)
                {
                    var message = await response.Content.ReadAsStringAsync();
                    // A JSON error body is read as the shared Response model, and its Message
                    // becomes the exception text. Otherwise, for example a 404 with an HTML body,
                    // the text comes from the status and reason phrase, such as "Request returned
                    // status code NotFound Not Found".
                    if (!(String.IsNullOrEmpty(message)) && response.Content?.Headers?.ContentType?.MediaType == "application/json")
                    {
                        throw new HttpRequestException(JsonConvert.DeserializeObject<Response>(message).Message);
                    }
                    else
                    {
                        throw new HttpRequestException($"Request returned status code {response.StatusCode} {response.ReasonPhrase}");
                    }
                }
            }
            catch (Exception ex)
            {
                // Also catches the HttpRequestExceptions thrown just above, so callers only ever
                // see InvalidOperationException.
                throw new InvalidOperationException(ex.Message, ex);
            }
            return response;
        }

        /// <summary>
        /// The response is discarded without a status check, so a failing status code completes
        /// without error.
        /// </summary>
        public static async Task GetAsync(this HttpClient client, string url, HttpMethod method, params string[] urlParameters)
        {
            await client.GetResponseAsync(url: url, method: method, data: null, headers: null, timeout: null, urlParameters: urlParameters);
        }

        public static async Task<TReturnType> GetAsync<TReturnType>(this HttpClient client, string url, HttpMethod method, params string[] urlParameters)
        {
            return await client.GetAsync<TReturnType>(url: url, method: method, data: null, headers: null, timeout: null, urlParameters: urlParameters);
        }

        public static async Task<TReturnType> GetAsync<TReturnType>(this HttpClient client, string url, HttpMethod method, TimeSpan? timeout, params string[] urlParameters)
        {
            return await client.GetAsync<TReturnType>(url: url, method: method, data: null, headers: null, timeout: timeout, urlParameters: urlParameters);
        }

        public static async Task<TReturnType> GetAsync<TReturnType>(this HttpClient client, string url, HttpMethod method, Dictionary<string, string> headers, params string[] urlParameters)
        {
            return await client.GetAsync<TReturnType>(url: url, method: method, data: null, headers: headers, timeout: null, urlParameters: urlParameters);
        }

        public static async Task<TReturnType> GetAsync<TReturnType>(this HttpClient client, string url, HttpMethod method, Dictionary<string, string> headers, TimeSpan? timeout, params string[] urlParameters)
        {
            return await client.GetAsync<TReturnType>(url: url, method: method, data: null, headers: headers, timeout: timeout, urlParameters: urlParameters);
        }

        public static async Task<TReturnType> GetAsync<TReturnType>(this HttpClient client, string url, HttpMethod method, StringContent data, params string[] urlParameters)
        {
            return await client.GetAsync<TReturnType>(url: url, method: method, data: data, headers: null, timeout: null, urlParameters: urlParameters);
        }

        public static async Task<TReturnType> GetAsync<TReturnType>(this HttpClient client, string url, HttpMethod method, StringContent data, Dictionary<string, string> headers, params string[] urlParameters)
        {
            return await client.GetAsync<TReturnType>(url: url, method: method, data: data, headers: headers, timeout: null, urlParameters: urlParameters);
        }

        public static async Task<TReturnType> GetAsync<TReturnType>(this HttpClient client, string url, HttpMethod method, StringContent data, TimeSpan? timeout, params string[] urlParameters)
        {
            return await client.GetAsync<TReturnType>(url: url, method: method, data: data, headers: null, timeout: timeout, urlParameters: urlParameters);
        }

        /// <summary>
        /// Starts from GetDefaultHeaders and lets each additional pair add or overwrite a key; for
        /// example, a pair ("Version", "2") replaces the app version. This is the only overload
        /// that merges with the defaults rather than replacing them.
        /// </summary>
        public static async Task<TReturnType> GetAsync<TReturnType>(this HttpClient client, string url, HttpMethod method, StringContent data, List<KeyValuePair<string, string>> additionalHeaders, params string[] urlParameters)
        {
            var headers = GetDefaultHeaders();
            if (additionalHeaders != null)
            {
                foreach (var pair in additionalHeaders)
                {
                    headers[pair.Key] = pair.Value;
                }
            }

            return await client.GetAsync<TReturnType>(url: url, method: method, data: data, headers: headers, timeout: null, urlParameters: urlParameters);
        }

        /// <summary>
        /// GetResult decides the outcome: a 200 with JSON is deserialized, a non-200 JSON error
        /// throws, and anything else yields default(TReturnType).
        /// </summary>
        public static async Task<TReturnType> GetAsync<TReturnType>(this HttpClient client, string url, HttpMethod method, StringContent data, Dictionary<string, string> headers, TimeSpan? timeout, params string[] urlParameters)
        {
            var response = await client.GetResponseAsync(url: url, method: method, data: data, headers: headers, timeout: timeout, urlParameters: urlParameters);
            return await GetResult<TReturnType>(response: response);
        }

        public static async Task<TReturnType> GetAsync<TReturnType, TInput>(this HttpClient client, string url, HttpMethod method, TInput input, params string[] urlParameters)
        {
            return await client.GetAsync<TReturnType, TInput>(url: url, method: method, input: input, timeout: null, urlParameters: urlParameters);
        }

        public static async Task<TReturnType> GetAsync<TReturnType, TInput>(this HttpClient client, string url, HttpMethod method, TInput input, TimeSpan? timeout, params string[] urlParameters)
        {
            return await client.GetAsync<TReturnType, TInput>(url: url, method: method, input: input, headers: null, timeout: timeout, urlParameters: urlParameters);
        }

        public static async Task<TReturnType> GetAsync<TReturnType, TInput>(this HttpClient client, string url, HttpMethod method, TInput input, Dictionary<string, string> headers, TimeSpan? timeout, params string[] urlParameters)
        {
            // The serialized input is sent as a JSON body whatever the HTTP method, GET included.
            var data = new StringContent(JsonConvert.SerializeObject(input), Encoding.UTF8, "application/json");

            return await client.GetAsync<TReturnType>(url: url, method: method, data: data, headers: headers, timeout: timeout, urlParameters: urlParameters);
        }

        public static async Task<TReturnType> GetAsync<TReturnType, TInput>(this HttpClient client, string url, HttpMethod method, TInput input, Guid deviceId, params string[] urlParameters)
        {
            // This dictionary replaces the default headers, so the request carries only device-Id,
            // and it uses the 90-second timeout.
            Dictionary<string, string> headers = new Dictionary<string, string> { { "device-Id", deviceId.ToString() } };
            return await client.GetAsync<TReturnType, TInput>(url: url, method: method, input: input, headers: headers, timeout: LongTimeout, urlParameters: urlParameters);
        }

        /// <summary>
        /// Same send path as RequestAsync but without status checks: the response is returned as it
        /// is, and only transport errors are wrapped in InvalidOperationException.
        /// </summary>
        private static async Task<HttpResponseMessage> GetResponseAsync(this HttpClient client,
                                                                        string url,
                                                                        HttpMethod method,
                                                                        StringContent data,
                                                                        Dictionary<string, string> headers,
                                                                        TimeSpan? timeout,
                                                                        params string[] urlParameters)
        {
            url = AddUrlParameters(url, urlParameters);
            var request = new HttpRequestMessage(method, url);
            if (headers == null)
            {
                AddDefaultHeaders(request);
            }
            else
            {
                AddHeaders(request, headers);
            }

            if (data != null)
            {
                request.Content = data;
            }

            client.Timeout = timeout ?? DefaultTimeout;
            try
            {
                return await client.SendAsync(request);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Builds a multipart body with one "file" part per existing path and posts it through
        /// ProgressableStreamContent with a 24-hour timeout. Progress, completion and faults are
        /// reported for taskInfo.OperatingSystemTaskId. Paths that do not exist are skipped, so an
        /// empty list, or a list of only missing files, posts an empty multipart body.
        /// </summary>
        public static async Task<T> UploadFilesAsync<T>(this HttpClient client, RestTaskInfo taskInfo, string url, List<string> files, params String[] values)
        {
            int bufSize;
            url = AddUrlParameters(url, values);

            client.Timeout = FileUploadTimeout;
            // The task's headers go onto the client's default headers, so they accompany this post
            // and any later request made with the same client.
            client.DefaultRequestHeaders.AddHeaders(taskInfo.Headers);
            HttpResponseMessage response = null;
            try
            {
                using (var content = new MultipartFormDataContent())
                {
                    try
                    {
                        foreach (var f in files)
                        {
                            if (_imageHelper.CheckFileExists(f))
                            {
                                var stream = _imageHelper.GetFileStream(f);
                                var fileName = Path.GetFileName(f);
                                // The current UTC tick count is prefixed to the name, so
                                // "photo.jpg" becomes "<ticks>photo.jpg" and repeated uploads of
                                // one file get different names.
                                fileName = string.Format("{0}{1}", DateTime.UtcNow.Ticks, fileName);
                                var streamContent = new StreamContent(stream);
                                streamContent.Headers.ContentDisposition = ContentDispositionHeaderValue.Parse("form-data");
                                streamContent.Headers.ContentDisposition.Parameters.Add(new NameValueHeaderValue("name", "file"));
                                // The file name is quoted by hand because NameValueHeaderValue
                                // writes the value as given.
                                streamContent.Headers.ContentDisposition.Parameters.Add(new NameValueHeaderValue("filename", "\"" + fileName + "\""));

                                content.Add(streamContent);
                            }
                        }
                        bufSize = 1024 * 32;

                        var progressableContent = new ProgressableStreamContent(content, bufSize, async (sent, total) =>
                        {
                            // Progress is reported only when the sent byte count is a multiple of
                            // 5 × 32768 = 163840 and the upload is not finished. With full 32 KB
                            // reads that is every fifth chunk, at 163840, 327680 and so on; a
                            // short read shifts the count off these multiples.
                            var adjuster = bufSize * 5;
                            if (sent < total && (sent % adjuster) == 0)
                                await RestTaskProcessor.Instance.UpdateUploadProgress(taskInfo.OperatingSystemTaskId, (double)sent / total);
                        });


                        response = await client.PostAsync(url, progressableContent);
                        if (response.IsSuccessStatusCode)
                        {
                            // Reported as complete on any 2xx status, before the body is examined.
                            await RestTaskProcessor.Instance.UploadCompleted(taskInfo.OperatingSystemTaskId);
                        }
                        else
                        {
                            // A non-success status throws with the server's error message, which
                            // the catch below reports as a fault.
                            throw new Exception((await GetResult<Response>(response)).Message);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Reports the fault and rethrows to the outer handler, which reports it a
                        // second time.
                        await RestTaskProcessor.Instance.UploadFaulted(taskInfo.OperatingSystemTaskId, ex.Message);
                        throw ex;
                    }
                }
            }
            catch (Exception ex)
            {
                // Also catches failures while building or disposing the multipart content.
                await RestTaskProcessor.Instance.UploadFaulted(taskInfo.OperatingSystemTaskId, ex.Message);
                throw ex;
            }

            // Reached only after a 2xx status. A 200 is deserialized by GetResult; another 2xx,
            // such as 201, is reported as faulted with the body text and yields default(T), after
            // UploadCompleted has already been called.
            if (response != null && response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                return await GetResult<T>(response);

            }
            else
            {
                var content = response.Content != null ? await response.Content.ReadAsStringAsync() : null;
                await RestTaskProcessor.Instance.UploadFaulted(taskInfo.OperatingSystemTaskId, content);
                return default(T);
            }
        }

        /// <summary>
        /// Collects identity headers from DeviceSettings.Instance. device-Id and user-Id are added
        /// when they are not Guid.Empty, Version and app-id are always added, auth-token is added
        /// when set, and "Authorization: bearer &lt;token&gt;" is added when an access token
        /// exists.
        /// </summary>
        public static Dictionary<string, string> GetDefaultHeaders()
        {
            var headers = new Dictionary<string, string>();
            try
            {
                var state = DeviceSettings.Instance;
                var deviceId = state.DeviceId;
                if (deviceId != Guid.Empty)
                {
                    headers.Add("device-Id", deviceId.ToString());
                }


                var appVersion = CrossVersion.Current.Version;
                headers.Add("Version", appVersion);

                var appId = state.AppId;
                headers.Add("app-id", appId);

                var userId = state.UserId;
                if (userId != Guid.Empty)
                {
                    headers.Add("user-Id", userId.ToString());
                }

                var authToken = state.AuthToken;
                if (!String.IsNullOrEmpty(authToken))
                {
                    headers.Add("auth-token", authToken);
                }

                var accessToken = state.AccessTokenResponse;
                if (!String.IsNullOrEmpty(accessToken?.AccessToken))
                {
                    headers.Add("Authorization", $"bearer {accessToken.AccessToken}");
                }
            }
            catch (Exception)
            {
            }
            // Any exception while reading settings is swallowed above, so this may hold only the
            // headers gathered before the failure, or none.
            return headers;
        }

        private static void AddDefaultHeaders(HttpRequestMessage request)
        {
            var headers = GetDefaultHeaders();
            AddHeaders(request, headers);
        }

        private static void AddHeaders(HttpRequestMessage request, Dictionary<string, string> headers)
        {
            request.Headers.AddHeaders(headers);
        }

        /// <summary>
        /// Adds each pair through HttpRequestHeaders.Add, which validates header names and values;
        /// a null dictionary adds nothing.
        /// </summary>
        private static void AddHeaders(this HttpRequestHeaders requestHeaders, Dictionary<string, string> headers)
        {
            if (headers != null)
            {
                foreach (var item in headers)
                {
                    requestHeaders.Add(item.Key, item.Value);
                }
            }
        }

        /// <summary>
        /// Substitutes URL-encoded values into the {0}, {1}… placeholders with string.Format. For
        /// example, "users/{0}?q={1}" with ["42", "a b"] gives "users/42?q=a%20b". A null or empty
        /// array returns the URL unchanged, without formatting.
        /// </summary>
        public static string AddUrlParameters(string url, string[] values)
        {
            if (values == null || values.Length == 0)
            {
                return url;
            }

            for (int i = 0; i < values.Length; i++)
            {
                // Encodes in place, so the caller's array holds the encoded strings afterwards; a
                // null element makes MyUrlEncode throw.
                values[i] = MyUrlEncode(values[i]);
            }

            url = string.Format(url, values);
            return url;
        }

        private static string MyUrlEncode(string value)
        {
            // WebUtility.UrlEncode turns spaces into "+" and leaves parentheses alone. Spaces are
            // therefore masked first and restored as %20, and parentheses are escaped afterwards,
            // so "a b(1)" becomes "a%20b%281%29". Input that already contains "-SPACE-" also comes
            // out as %20.
            return WebUtility.UrlEncode(value.Replace(" ", "-SPACE-")).Replace("-SPACE-", "%20").Replace("(", "%28").Replace(")", "%29");
        }

        /// <summary>
        /// Returns default(T) for a null response, for a 200 that is not JSON, and for a non-200
        /// that is not JSON. A non-200 JSON body is read as Response and its Message is thrown,
        /// except "User.ProfileImageNotSet", which yields default(T).
        /// </summary>
        private static async Task<T> GetResult<T>(HttpResponseMessage response)
        {
            T result = default(T);
            if (response == null) { return result; }
            try
            {
                var reponseData = await response.Content.ReadAsStringAsync();

                // Only 200 counts as success here; a 201 or 204 returns default(T) even with a
                // JSON body.
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    if (response.Content?.Headers?.ContentType?.MediaType == "application/json")
                    {
                        result = JsonConvert.DeserializeObject<T>(reponseData);
                    }
                }
                else
                {//controller returned an error
                    if (response.Content?.Headers?.ContentType?.MediaType == "application/json")
                    {
                        var errResponse = JsonConvert.DeserializeObject<Response>(reponseData);
                        if (errResponse.Message != "User.ProfileImageNotSet")
                        {
                            throw new InvalidOperationException(errResponse.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;//someting wrong while communicating with the server.

            }
            return result;
        }
    }
}
