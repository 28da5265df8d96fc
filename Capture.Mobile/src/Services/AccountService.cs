/*
 * Handles account operations against the backend API: registering an organisation, PIN login with
 * an offline fallback, setting a PIN, and cookie login from a token. LoginWithPin and SetPin keep
 * a PIN on the device the same way. The PIN's own bytes form an AES key, that key encrypts the
 * PIN, and the cipher goes into a "UserPins" dictionary in LocalStorage keyed by the caller's id.
 * An online login or a successful SetPin adds that entry when the id has none yet. A later offline
 * login decrypts the entry with a key built from the entered PIN, compares the result, and reuses
 * the auth token SetPin stored in DeviceSettings.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using WELVOTO.Mobile.Core.Extensions;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.ViewModels;
using WELVOTO.Mobile.Core;
using PCLCrypto;
using Capture.Mobile.Resx;
using WELVOTO.Mobile.Core.State;
using Capture.Mobile.Services.LocalModels;
using WELVOTO.Mobile.Core.Sync;

namespace Capture.Mobile.Services
{
    public class AccountService : IAccountService
    {
        /// <summary>
        /// Opens AES in CBC mode with PKCS7 padding once per instance, so every key this service
        /// creates later uses the same cipher settings.
        /// </summary>
        public AccountService()
        {
            _algProvider = WinRTCrypto.SymmetricKeyAlgorithmProvider.OpenAlgorithm(SymmetricAlgorithmName.Aes, SymmetricAlgorithmMode.Cbc,
                SymmetricAlgorithmPadding.PKCS7);
        }

        /// <summary>
        /// Used by LoginWithPin and SetPin to turn a PIN into a symmetric key; it is assigned only
        /// in the constructor.
        /// </summary>
        private readonly ISymmetricKeyAlgorithmProvider _algProvider;
        /// <summary>
        /// Send command to register a new organisation; the server's refusal is rethrown, so callers must handle exceptions
        /// </summary>
        public async Task<RegisterOrganisationResponse> RegisterOrganisation(RegisterOrganisation command)
        {
            string url = TypedAppConfig.Current.BaseApiUrl + "organisation";

            using (var client = new DefaultHttpClient())
            {
                try
                {
                    return await client.GetAsync<RegisterOrganisationResponse, RegisterOrganisation>(url, HttpMethod.Post, command, command.DeviceId);
                }
                catch (Exception)
                {
                    // A bare throw rethrows the caught exception with its original stack trace, so
                    // callers see the HTTP client's failure unchanged.
                    throw;
                }
            }
        }

        public async Task<UserLoginViewModel> LoginWithPin(string pin, string id)
        {
            // Length is counted in characters, so a PIN of four to sixteen characters passes; null
            // is rejected here, before any network call.
            if (pin == null || pin.Length < 4 || pin.Length > 16)
            {
                return new UserLoginViewModel() { ErrorMessage = AppResources.InvalidPinLength };
            }

            UserLoginViewModel response = null;
            using (var client = new DefaultHttpClient())
            {
                // The URL carries a {0} placeholder, and the PIN is passed as the extra argument
                // to GetAsync.
                string url = TypedAppConfig.Current.BaseApiUrl + "account/Login?pin={0}";
                try
                {
                    // Both catch blocks turn a failed request into a response with a connection
                    // error and no token, which sends control down the offline path below.
                    response = await client.GetAsync<UserLoginViewModel>(url, HttpMethod.Post, pin);
                }
                catch (InvalidOperationException invOp)
                {
                    response = new UserLoginViewModel() { ErrorMessage = AppResources.ConnectingToServerError };
                }
                catch (Exception ex)
                {
                    response = new UserLoginViewModel() { ErrorMessage = AppResources.ConnectingToServerError };
                }
            }

            //Try local login
            if (response?.AuthToken == null)
            {
                // The server's own wrong-PIN reply is returned as is, without trying the local
                // copy, so a PIN refused online is not accepted offline. The check needs the exact
                // text "Incorrect PIN."; any other wording falls through to the offline attempt.
                if (response?.ErrorMessage == "Incorrect PIN.")
                {
                    return new UserLoginViewModel() { ErrorMessage = response.ErrorMessage };
                }
            }

            if (response?.AuthToken == null)
            {
                //Login Offline
                var localPins = await LocalStorage.GetSingleValueByKeyAsync<Dictionary<string, byte[]>>("UserPins");
                // Without a stored cipher for this id there is nothing to check against. The error
                // is set on the existing response, or on a new one, and returned.
                if (localPins == null || !localPins.ContainsKey(id))
                {
                    response = response ?? new UserLoginViewModel();
                    response.ErrorMessage = AppResources.LoginOfflineNoPin;
                    return response;
                }

                var pinBytes = System.Text.Encoding.UTF8.GetBytes(pin);
                // The key is a 16-byte buffer filled from the start of the PIN's UTF-8 bytes; the
                // loop stops one byte before the end and the rest stays zero. For PIN "1234" (4
                // bytes), indices 0 to 2 are copied and 3 to 15 stay 0. The same steps appear in
                // the save branch and in SetPin and must stay identical, or stored ciphers will
                // not decrypt.
                var saltAndPin = new byte[16];
                for (int i = 0; i < pinBytes.Length - 1; i++)
                    saltAndPin[i] = pinBytes[i];
                var key = _algProvider.CreateSymmetricKey(saltAndPin);

                try
                {
                    // A decryption failure, such as padding that does not check out under a key
                    // from a different PIN, lands in the catch and reports an incorrect PIN. If
                    // decryption succeeds, the text comparison below still decides.
                    var original = WinRTCrypto.CryptographicEngine.Decrypt(key, localPins[id]);
                    if (System.Text.Encoding.UTF8.GetString(original, 0, original.Length) == System.Text.Encoding.UTF8.GetString(pinBytes, 0, pinBytes.Length))
                    {
                        //Successfull offline login
                        var authToken = DeviceSettings.Instance.AuthToken;
                        var roles = await LocalStorage.GetSingleValueByKeyAsync<IEnumerable<OrganisationRole>>("Roles");

                        // An offline success also needs an auth token stored earlier. If there is
                        // none, or the decrypted text differs from the PIN, control falls through
                        // and returns the earlier response: its connection error, or null if the
                        // server returned nothing.
                        if (!string.IsNullOrEmpty(authToken))
                            return new UserLoginViewModel() { AuthToken = authToken, Roles = roles };
                    }
                }
                catch (Exception ex)
                {
                    response = new UserLoginViewModel() { ErrorMessage = AppResources.IncorrectPin };
                }
            }
            else
            {
                //Save Auth and pin
                var userPins = await LocalStorage.GetSingleValueByKeyAsync<Dictionary<string, byte[]>>("UserPins") ?? new Dictionary<string, byte[]>();
                // An id that already has a cipher keeps it; only the first online login for an id
                // stores one.
                if (!userPins.ContainsKey(id))
                {
                    var pinBytes = System.Text.Encoding.UTF8.GetBytes(pin);
                    var saltAndPin = new byte[16];
                    for (int i = 0; i < pinBytes.Length - 1; i++)
                        saltAndPin[i] = pinBytes[i];
                    var key = _algProvider.CreateSymmetricKey(saltAndPin);
                    var cipher = WinRTCrypto.CryptographicEngine.Encrypt(key, pinBytes);

                    userPins.Add(id, cipher);
                    LocalStorage.SaveByKey("UserPins", userPins);                 
                }
            }

            // Reached after an online login that returned a token, or after an offline attempt
            // that did not succeed.
            return response;
        }

        public async Task<UserLoginViewModel> SetPin(string pin, string id)
        {
            // Uses the same character-length range as LoginWithPin.
            if (pin.Length < 4 || pin.Length > 16)
            {
                return new UserLoginViewModel() { ErrorMessage = AppResources.InvalidPinLength };
            }

            UserLoginViewModel response;
            using (var client = new DefaultHttpClient())
            {
                string url = TypedAppConfig.Current.BaseApiUrl + "account/SetPin?pin={0}";
                try
                {
                    response = await client.GetAsync<UserLoginViewModel>(url, HttpMethod.Post, pin);

                    // Only a non-empty token counts as success; a reply without one is reported as
                    // an unexpected error.
                    if (!string.IsNullOrEmpty(response?.AuthToken))
                    {
                        var pinBytes = System.Text.Encoding.UTF8.GetBytes(pin);
                        var saltAndPin = new byte[16];
                        for (int i = 0; i < pinBytes.Length - 1; i++)
                            saltAndPin[i] = pinBytes[i];
                        var key = _algProvider.CreateSymmetricKey(saltAndPin);
                        var cipher = WinRTCrypto.CryptographicEngine.Encrypt(key, pinBytes);

                        //Save Auth and pin
                        var userPins = await LocalStorage.GetSingleValueByKeyAsync<Dictionary<string, byte[]>>("UserPins") ?? new Dictionary<string, byte[]>();
                        // If the id already has a stored cipher it is left as it was; the
                        // dictionary is saved back either way.
                        if (!userPins.ContainsKey(id))
                        {
                            userPins.Add(id, cipher);
                        }

                        await LocalStorage.SaveByKeyAsync("UserPins", userPins);
                        // Storing the token here is what lets LoginWithPin finish an offline login
                        // later.
                        DeviceSettings.Instance.AuthToken = response.AuthToken;
                    }
                    else
                    {
                        response = new UserLoginViewModel() { ErrorMessage = AppResources.UnexpectedError };
                    }
                }
                catch (InvalidOperationException invOp)
                {
                    response = new UserLoginViewModel() { ErrorMessage = AppResources.ConnectingToServerError };
                }
                catch
                {
                    // Any other exception also yields a response without a token instead of
                    // propagating.
                    response = new UserLoginViewModel() { ErrorMessage = AppResources.UnexpectedError };
                }
            }

            return response;
        }

        public async Task<CookieContainer> LoginWithToken(LoginToken token, string uri)
        {
            var cookieContainer = new CookieContainer();
            try
            {
                // The handler's CookieContainer collects cookies set by the server's reply. The
                // deserialized response below is not used; the container is what the caller
                // receives.
                using (var handler = new HttpClientHandler { CookieContainer = cookieContainer, AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate})
                using (var client = new HttpClient(handler))
                {
                    var response =
                        await
                            client.GetAsync<LoginModel, LoginToken>(uri + "webapi/api/Account/LoginFromTokenGuid",
                                HttpMethod.Post, token);
                }
            }
            catch (InvalidOperationException invOp)
            {
            }

            // After an InvalidOperationException, which is swallowed, the container may hold no
            // cookies; other exceptions propagate.
            return cookieContainer;
        }
    }
}
