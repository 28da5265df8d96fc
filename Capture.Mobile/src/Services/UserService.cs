/*
 * Wraps user-related calls to the API whose base address comes from TypedAppConfig, creating a
 * DefaultHttpClient per call and disposing it afterward. Each request passes a URL template
 * containing a "{0}" placeholder together with the user id string to GetAsync. Failures are mostly
 * swallowed, so callers receive default values instead of exceptions. GetUserSummary also
 * refreshes the user list in App.State and a local offline copy, and reads that copy back when the
 * request fails. The terms-version update instead returns the exception text as its result.
 */
using WELVOTO.Mobile.Core.Extensions;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Capture.Mobile.Shared.ReadModels;
using WELVOTO.Mobile.Core.Sync;

namespace Capture.Mobile.Services
{
    public class UserService : BaseService, IUserService
    {
        /// <summary>
        /// Returns the profile image summary, or the default value when the request throws, since
        /// both catch blocks discard the error.
        /// </summary>
        public async Task<ArtifactSummary> GetUserAvatar(Guid userId)
        {
            ArtifactSummary response = default(ArtifactSummary);
            using (var client = new DefaultHttpClient())
            {
                try
                {
                    var url = TypedAppConfig.Current.BaseApiUrl + "user/{0}/profileimage";

                    response = await client.GetAsync<ArtifactSummary>(url, HttpMethod.Get, userId.ToString());
                }
                catch (InvalidOperationException) { }
                catch (Exception) { }
            }

            return response;
        }

        /// <summary>
        /// Fetches a user's summary from the API; on success it updates App.State and the offline
        /// copy, and on failure it falls back to that offline copy.
        /// </summary>
        public async Task<UserSummary> GetUserSummary(Guid userId)
        {
            UserSummary response = default(UserSummary);
            using (var client = new DefaultHttpClient())
            {
                try
                {
                    var url = TypedAppConfig.Current.BaseApiUrl + "user/{0}";

                    response = await client.GetAsync<UserSummary>(url, HttpMethod.Get, userId.ToString());

                    // The cast to object forces a reference null check that skips any overloaded
                    // equality operator on UserSummary.
                    if ((object)response != null)
                    {
                        if (App.State != null)
                        {
                            // Removes every existing entry with this user's id before adding the
                            // fresh one, so the user appears exactly once in the stored list.
                            var ustate = App.State.UserSummaries?.Where(x => x.Id != userId)?.ToList();
                            ustate.Add(response);
                            App.State.Set(ustate);
                        }

                        //save offline copy of user
                        await LocalStorage.SaveAsync(userId.ToString(), response);
                    }
                }
                // A rejected token reaches the caller (App's session check signs the user out on it).
                catch (InvalidOperationException e) when (e.Message.Contains("Authorization")) { throw; }
                catch (InvalidOperationException) { }
                catch (Exception) { }
            }

            // Any other failure above, network or otherwise, leaves response null, so the offline copy
            // is the fallback.
            if ((object)response == null)
            {
                //get from offline copy
                response = await LocalStorage.GetSingle<UserSummary>(userId.ToString());
            }

            return response;
        }

        /// <summary>
        /// Posts a PIN reset for the user; the bool reply is discarded and all errors are
        /// swallowed, so callers cannot tell whether it succeeded.
        /// </summary>
        public async Task ResetPIN(Guid userId)
        {
            using (var client = new DefaultHttpClient())
            {
                try
                {
                    var url = TypedAppConfig.Current.BaseApiUrl + "account/ResetPin/{0}";
                    await client.GetAsync<bool>(url, HttpMethod.Post, userId.ToString());
                }
                catch (Exception) { }
            }
        }

        public async Task<string> UpdateAcceptedTermsAndConditionsVersion(string versionNo)
        {
            var url = TypedAppConfig.Current.BaseApiUrl + "user/acceptedTermsAndConditionsVersion";
            string result = null;

            using (var client = new DefaultHttpClient())
            {
                try
                {
                    // The version string is sent as the request body exactly as given, labelled as
                    // UTF-8 JSON.
                    var content = new StringContent(versionNo, System.Text.Encoding.UTF8, "application/json");

                    result = await client.GetAsync<string>(url, HttpMethod.Put, content);
                }
                catch (Exception ex) {
                    // On failure the exception message becomes the return value, so callers get
                    // text back in every case rather than an exception.
                    result = ex.Message;
                }
            }
            return result;
        }
    }
}
