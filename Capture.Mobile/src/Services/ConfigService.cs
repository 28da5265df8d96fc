/*
 * Fetches app configuration, organisation details, organisation status, subscription options and a
 * Stripe public key from the server API. Each call opens its own DefaultHttpClient against
 * TypedAppConfig.Current.BaseApiUrl. The first three share one pattern: a non-null server reply is
 * saved to LocalStorage under a fixed key, and a failed or null reply falls back to the last saved
 * copy, so callers still get data offline and get null only when nothing was ever stored.
 * Subscription options and the Stripe key are not cached; when they fail, callers get null and an
 * empty string. Every exception from these HTTP calls is swallowed, so none reaches callers.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using System.Threading.Tasks;
using Capture.Mobile.Shared.ReadModels;
using WELVOTO.Mobile.Core.Sync;
using WELVOTO.Mobile.Core.Extensions;
using Capture.Mobile.Shared.Enums;
using PCLStorage;
using Capture.Mobile.Services.LocalModels;
using Capture.Mobile.Shared;

namespace Capture.Mobile.Services
{
    public class ConfigService : IConfigService
    {
        public ConfigService()
        {
        }

        public async Task<Config> GetConfig()
        {
            // Stays null if the request throws, which sends control to the local-storage branch
            // below.
            Config response = null;

            using(var client = new DefaultHttpClient())
            {
                try
                {
                    var url = TypedAppConfig.Current.BaseApiUrl + "config";
                    // Only this request passes HttpClientExtensions.LongTimeout; the other calls
                    // here use GetAsync's default timeout.
                    response = await client.GetAsync<Config>(url, HttpMethod.Get, HttpClientExtensions.LongTimeout);
                }
                catch (Exception)
                {
                }

            }

            // The cached copy is overwritten only by a non-null server reply, so a failed fetch
            // never erases what was saved before.
            if (response != null)
            {              
                //save if got from server
                await LocalStorage.SaveByKeyAsync<Config>("Config", response);
            }
            //else load from local
            else
            {
                // Still null on a device that has never received a config, since nothing is stored
                // under this key yet.
                response = await LocalStorage.GetSingleValueByKeyAsync<Config>("Config");
            }

            return response;
        }

        public async Task<OrganisationDetails> GetOrgInfo()
        {
            OrganisationDetails response = null;

            using (var client = new DefaultHttpClient())
            {
                try
                {
                    var url = TypedAppConfig.Current.BaseApiUrl + "organisation/details";
                    response = await client.GetAsync<OrganisationDetails>(url, HttpMethod.Get);
                }
                catch (Exception)
                {
                }

            }

            // Same cache-or-fallback rule as GetConfig, using the separate key "OrgInfo" so the
            // two cached objects never overwrite each other.
            if (response != null)
            {
                //save if got from server
                await LocalStorage.SaveByKeyAsync<OrganisationDetails>("OrgInfo", response);
            }
            //else load from local
            else
            {
                response = await LocalStorage.GetSingleValueByKeyAsync<OrganisationDetails>("OrgInfo");
            }

            return response;

        }

        public async Task<OrganisationStatus> GetOrgStatus()
        {
            OrganisationStatus response = null;

            using (var client = new DefaultHttpClient())
            {
                try
                {
                    var url = TypedAppConfig.Current.BaseApiUrl + "organisation/status";
                    response = await client.GetAsync<OrganisationStatus>(url, HttpMethod.Get);
                }
                catch (Exception)
                {
                }

            }

            // Same cache-or-fallback rule, under the key "OrgStatus".
            if (response != null)
            {
                //save if got from server
                await LocalStorage.SaveByKeyAsync<OrganisationStatus>("OrgStatus", response);
            }
            //else load from local
            else
            {
               response = await LocalStorage.GetSingleValueByKeyAsync<OrganisationStatus>("OrgStatus");
            }

            return response;
        }

        /// <summary>
        /// Unlike the methods above, there is no local fallback, so any failure returns null rather
        /// than an empty list.
        /// </summary>
        public async Task<List<MemberSubscriptionOption>> GetMemberSubscriptionInfo(OrganisationType orgType, Market market)
        {
            List<MemberSubscriptionOption> response = null;

            using (var client = new DefaultHttpClient())
            {
                try
                {
                    var url = TypedAppConfig.Current.BaseApiUrl + "config/listsubscriptionoptions/?oType={0}&market={1}";
                    // Both enums are sent as numbers: an orgType with value 1 and a market with
                    // value 2 fill the template as "1" and "2".
                    response = await client.GetAsync<List<MemberSubscriptionOption>>(url, HttpMethod.Get, (int)orgType + "", (int)market + "");
                }
                catch (Exception)
                {
                }

            }

            return response;
        }

        public async Task<string> GetStripeApiPublicKey(Market market)
        {
            string token = string.Empty;

            using (var client = new DefaultHttpClient())
            {
                try
                {
                    var url = TypedAppConfig.Current.BaseApiUrl + "config/stripeapipublickey/?market={0}";
                    // market + "" calls the enum's ToString, so the query carries the member's
                    // name, not the number that GetMemberSubscriptionInfo sends.
                    BaseResponse response = await client.GetAsync<BaseResponse>(url, HttpMethod.Get, market + "");
                    // The key is taken only when the reply reports Success and carries non-empty
                    // Data; otherwise token stays empty.
                    if(response != null && response.Success && !string.IsNullOrEmpty(response.Data))
                    {
                        token = response.Data;
                    }                    
                }
                catch (Exception)
                {
                }
            }

            return token;
        }
    }
}
