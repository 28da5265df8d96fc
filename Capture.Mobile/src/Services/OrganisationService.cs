/*
 * Calls the backend API for organisation targets, members, subscriptions and payment cards,
 * opening a new DefaultHttpClient for each call. Target lists, attainment levels, tree info,
 * members and the transaction-fee flag are cached in LocalStorage, and targets are also kept in
 * App.State. Reads try the cache first or fall back to it when the network fails. Most methods
 * catch exceptions and return a default or cached value, so a failed request often looks like an
 * empty answer. AddCardAndCreateOrganisation has no catch, and GetDefaultTargets catches only
 * InvalidOperationException. GetTargets calls GetTargetTreeIds to decide whether its cached list
 * is out of date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using WELVOTO.Mobile.Core;
using WELVOTO.Mobile.Core.Extensions;
using WELVOTO.Mobile.Core.Sync;
using WELVOTO.Mobile.Core.Utils;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.Shared.Transport;

using Capture.Mobile.Services.LocalModels;

namespace Capture.Mobile.Services
{
    public class OrganisationService : IOrganisationService
    {
        /// <summary>
        /// Get list of target trees for organisation
        /// </summary>
        public async Task<List<Guid>> GetTargetTreeIds()
        {
            // Starts as an empty list, so a failed request returns no ids rather than null;
            // whatever GetAsync returns replaces it.
            var targets = new List<Guid>();

            using (var client = new DefaultHttpClient())
            {
                var url = TypedAppConfig.Current.BaseApiUrl + "organisation/targettreeids";
                try
                {
                    targets = await client.GetAsync<List<Guid>>(url, HttpMethod.Get);
                }
                catch (Exception coreException)
                {

                }


            }

            return targets;
        }
        /// <summary>
        /// Get list of targets for organisation
        /// </summary>
        public async Task<List<TargetTransportSummary>> GetTargets(bool force = false)
        {
            // Looks in three places in turn: the in-memory App.State, then LocalStorage under
            // "Targets", then the server, when force is set or both caches come up empty.
            var targets = App.State?.Targets;

            if (targets == null || targets.Count == 0)
            {
                targets = await LocalStorage.GetSingleValueByKeyAsync<List<TargetTransportSummary>>("Targets");

                if (targets == null || targets.Count == 0)
                {
                    force = true;
                }
            }

            // The tree-id request runs on every call, even when a cached list exists. A count
            // mismatch marks the cache as out of date: 3 cached targets against 3 tree ids keep
            // it, while 3 against 4 force a refresh. Because a failed id request gives an empty
            // list, a network failure with a non-empty cache also forces a refresh attempt.
            var targettrees = await GetTargetTreeIds();
            if (targets == null || targettrees == null || targets.Count != targettrees.Count)
            {
                force = true;
            }

            if (force == true)
            {

                using (var client = new DefaultHttpClient())
                {
                    try
                    {
                        var url = TypedAppConfig.Current.BaseApiUrl + "organisation/targetnodes";
                        // This request passes HttpClientExtensions.SyncTimeout, which no other
                        // request in this class does.
                        targets = await client.GetAsync<List<TargetTransportSummary>>(url, HttpMethod.Get, HttpClientExtensions.SyncTimeout);
                        if (targets != null)
                        {
                            // Both caches are updated only for a non-null reply, so a null reply
                            // is returned as null while the stored targets stay as they were.
                            await LocalStorage.SaveByKeyAsync("Targets", targets);
                            App.State.Targets = targets;
                        }
                    }
                    catch (Exception ex)
                    {
                        // On failure the stored list is reloaded, so a caller who forced a refresh
                        // still gets the last saved targets when offline.
                        targets = await LocalStorage.GetSingleValueByKeyAsync<List<TargetTransportSummary>>("Targets");
                    }
                }
            }

            return targets;
        }

        /// <summary>
        /// Get list of attainment levels associated with an organisation
        /// </summary>
        public async Task<List<AttainmentLevelTransport>> GetAttainmentLevels(Guid targetTreeId)
        {
            // Cached per tree under the tree id's string. Any non-empty cached list is returned
            // without contacting the server, so this method never refreshes it.
            var attainmentLevels = await LocalStorage.GetSingle<List<AttainmentLevelTransport>>(targetTreeId.ToString());

            if (attainmentLevels != null && attainmentLevels.Any())
            {
                return attainmentLevels;
            }

            using (var client = new DefaultHttpClient())
            {
                var url = TypedAppConfig.Current.BaseApiUrl + "target/AttainmentLevels/{0}";
                try
                {
                    attainmentLevels = await client.GetAsync<List<AttainmentLevelTransport>>(url, HttpMethod.Get, targetTreeId.ToString());
                    // Only a non-null reply is cached. On failure the value read from the cache,
                    // null or an empty list, is returned.
                    if (attainmentLevels != null)
                    {
                        await LocalStorage.SaveAsync(targetTreeId.ToString(), attainmentLevels);                       
                    }
                }
                catch (Exception ex)
                {
                }
            }

            return attainmentLevels;
        }

        /// <summary>
        /// Get target tree info for targetTreeId
        /// </summary>
        public async Task<TargetTreeInfo> GetTargetTreeInfo(Guid targetTreeId)
        {
            // Same cache-first pattern as GetAttainmentLevels, except that any non-null cached
            // info is accepted. A failed request returns null.
            var treeInfo = await LocalStorage.GetSingle<TargetTreeInfo>(targetTreeId.ToString());

            if (treeInfo != null)
            {
                return treeInfo;
            }

            using (var client = new DefaultHttpClient())
            {
                var url = TypedAppConfig.Current.BaseApiUrl + "target/{0}/summary";
                try
                {
                    treeInfo = await client.GetAsync<TargetTreeInfo>(url, HttpMethod.Get, targetTreeId.ToString());

                    if (treeInfo != null)
                    {
                        await LocalStorage.SaveAsync(targetTreeId.ToString(), treeInfo);
                    }
                }
                catch (Exception ex)
                {
                }


            }

            return treeInfo;
        }

        public async Task<List<TargetTransportSummary>> GetDefaultTargets()
        {
            // Only InvalidOperationException is caught, which returns the empty list; any other
            // exception reaches the caller.
            var targets = new List<TargetTransportSummary>();
            using (var client = new DefaultHttpClient())
            {
                var url = TypedAppConfig.Current.BaseApiUrl + "target/defaults";
                try
                {
                    targets = await client.GetAsync<List<TargetTransportSummary>>(url, HttpMethod.Get);

                }
                catch (InvalidOperationException invalidOp)
                {
                }
            }

            return targets;
        }


        /// <summary>
        /// Add new target tree to be associated with the organisation
        /// </summary>
        public async Task AddTargetTree(Guid targetTreeId)
        {
            using (var client = new DefaultHttpClient())
            {
                // Adding and removing share this URL and differ only in the HTTP method: POST
                // here, DELETE in RemoveTargetTree. Errors are swallowed, so the caller cannot
                // tell whether the change was made. Neither method updates the cached targets;
                // GetTargets may notice the change through its tree-id count check.
                var url = TypedAppConfig.Current.BaseApiUrl + "organisation/targettree/{0}";
                try
                {
                    await client.GetAsync(url, HttpMethod.Post, targetTreeId.ToString());
                }
                catch (Exception ex)
                {
                }

            }
        }

        /// <summary>
        /// Remove target tree associated from the organisation
        /// </summary>
        public async Task RemoveTargetTree(Guid targetTreeId)
        {
            using (var client = new DefaultHttpClient())
            {
                var url = TypedAppConfig.Current.BaseApiUrl + "organisation/targettree/{0}";
                try
                {
                    await client.GetAsync(url, HttpMethod.Delete, targetTreeId.ToString());
                }
                catch (Exception ex)
                {

                }
            }
        }

        /// <summary>
        /// Get all members for organisation
        /// </summary>
        public async Task<List<MemberSummary>> GetMembersForOrganisation(bool force = false)
        {
            // Reads every MemberSummary stored locally; an empty store forces a fetch from the
            // server.
            var members = await LocalStorage.GetObjects<MemberSummary>();
            if (members == null || members.Count == 0)
            {
                force = true;
            }

            if (force)
            {
                using (var client = new DefaultHttpClient())
                {
                    var url = TypedAppConfig.Current.BaseApiUrl + "organisation/members";
                     
                    try
                    {
                        members = await client.GetAsync<List<MemberSummary>>(url, HttpMethod.Get);

                        // Each fetched member is saved under its Id string.
                        await LinqUtils.ForEach(members, async m =>
                        {
                            await LocalStorage.SaveAsync(m.Id.ToString(), m);
                        });
                    }
                    catch (Exception ex)
                    {

                    }
                }
            }


            // If the request throws, members still holds the list read from local storage, so the
            // caller gets the cached members.
            return members;
        }

        /// <summary>
        /// Get the organisation's payment provider info
        /// </summary>
        public async Task<OrganisationPaymentProviderInfo> GetOrganisationPaymentProviderInfo()
        {
            // Stays null if the request fails.
            OrganisationPaymentProviderInfo response = null;

            using (var client = new DefaultHttpClient())
            {
                string url = TypedAppConfig.Current.BaseApiUrl + "organisation/PaymentProviderInfo";
                try
                {
                    response = await client.GetAsync<OrganisationPaymentProviderInfo>(url, HttpMethod.Get);
                }
                catch (Exception ex)
                {
                }
            }

            return response;
        }

        /// <summary>
        /// Adds the card and create organisation.
        /// </summary>
        /// <returns>The card and create organisation.</returns>
        /// <param name="organisation">Organisation.</param>
        public async Task<RegisterOrganisationResponse> AddCardAndCreateOrganisation(RegisterOrganisation organisation)
        {
            // There is no try/catch here, so exceptions from the request reach the caller, as in
            // AccountService.RegisterOrganisation.
            string url = TypedAppConfig.Current.BaseApiUrl + "organisation/createwithstripe";
            using (var client = new DefaultHttpClient())
            {
                // The device id is passed to GetAsync as an extra argument alongside the request
                // body.
                return await client.GetAsync<RegisterOrganisationResponse, RegisterOrganisation>(url, HttpMethod.Post, organisation, organisation.DeviceId);
            }

        }

        /// <summary>
        /// Create an organisation subscription for payment
        /// </summary>
        /// <returns>The organisation subscription.</returns>
        /// <param name="organisation">Organisation.</param>
        /// <param name="registerOrganisationResponse">Register organisation response.</param>
        public async Task<bool> CreateOrganisationSubscription(RegisterOrganisation organisation, RegisterOrganisationResponse registerOrganisationResponse)
        {
            bool response = false;

            using (var client = new DefaultHttpClient())
            {
                // The five placeholders are filled in order by the response's user id, the
                // request's device id, the response's organisation id, the request's subscription
                // reference and its member count. paymentMethod is fixed in the URL.
                string url = TypedAppConfig.Current.BaseApiUrl + "organisation/createsubscription?userid={0}&deviceid={1}&organisationid={2}&subscriptiontype={3}&membercount={4}&paymentMethod=1";
                try
                {
                    // A failed request leaves the result false, the same as a server reply of
                    // false.
                    response = await client.GetAsync<bool>(url, HttpMethod.Post, registerOrganisationResponse.UserId.ToString(), organisation.DeviceId.ToString(), registerOrganisationResponse.OrganisationId.ToString(), organisation.SubscriptionReference, Convert.ToString(organisation.MemberCount));
                }
                catch (Exception ex)
                {
                }
            }

            return response;
        }

        /// <summary>
        /// Is the transaction fees inclusive.
        /// </summary>
        /// <returns><c>true</c>, if transaction fees inclusive was ised, <c>false</c> otherwise.</returns>
        public async Task<bool?> IsTransactionFeesInclusive()
        {
            // The return type is nullable, but the final comparison always yields true or false.
            bool? response = null;

            using (var client = new DefaultHttpClient())
            {
                var url = TypedAppConfig.Current.BaseApiUrl + "organisation/istransactionfeesinclusive";
                try
                {
                    response = await (client.GetAsync<bool?>(url, HttpMethod.Get));

                    if (response != null)
                    {
                        // A server answer is stored so that a later call without network can reuse
                        // it.
                        await LocalStorage.SaveByKeyAsync("IsTransactionFeesInclusive", response.Value);
                    }
                }
                catch (Exception ex)
                {
                }
            }

            // Reached when the request failed or returned null; the flag stored earlier is used
            // instead.
            if (response == null)
            {
                //Check local
                var localResponse = await LocalStorage.GetSingleValueByKeyAsync<bool>("IsTransactionFeesInclusive");
                response = localResponse;
            }

            // For example, with the server unreachable and true stored earlier, the method returns
            // true; any value other than true becomes false.
            return response == true;
        }

        /// <summary>
        /// Gets the organisation payment card.
        /// </summary>
        /// <returns>The organisation payment card.</returns>
        public async Task<PaymentCard> GetPaymentProviderPaymentCard()
        {
            // Stays null if the request fails.
            PaymentCard response = null;
            using (var client = new DefaultHttpClient())
            {
                string url = TypedAppConfig.Current.BaseApiUrl + "organisation/getpaymentproviderpaymentcard";
                try
                {
                    response = await client.GetAsync<PaymentCard>(url, HttpMethod.Get);

                }
                catch (Exception ex)
                {
                }
            }
            return response;
        }

        /// <summary>
        /// Sets the organisation payment card.
        /// </summary>
        /// <returns>The organisation payment card.</returns>
        /// <param name="cardToken">Card token.</param>
        public async Task<bool> SetPaymentProviderPaymentCard(string cardToken)
        {
            // success is set only after the request completes without throwing. Any exception,
            // including one from calling ToString on a null token, yields false.
            bool success = false;

            using (var client = new DefaultHttpClient())
            {
                string url = TypedAppConfig.Current.BaseApiUrl + "organisation/setpaymentproviderpaymentCard/{0}";
                try
                {
                    // The token is passed for the {0} placeholder in the path.
                    await client.GetAsync(url, HttpMethod.Post, cardToken.ToString());
                    success = true;
                }
                catch (Exception ex)
                {

                }
            }

            return success;
        }

        /// <summary>
        /// Gets the organisation payment card.
        /// </summary>
        /// <returns>The organisation payment card.</returns>
        public async Task<PaymentCard> GetPaymentProviderPaymentCardSca()
        {
            // Same as GetPaymentProviderPaymentCard but calls the endpoint with the Sca suffix; it
            // returns null on failure.
            PaymentCard response = null;
            using (var client = new DefaultHttpClient())
            {
                string url = TypedAppConfig.Current.BaseApiUrl + "organisation/getpaymentproviderpaymentcardSca";
                try
                {
                    response = await client.GetAsync<PaymentCard>(url, HttpMethod.Get);

                }
                catch (Exception ex)
                {

                }
            }
            return response;
        }

        /// <summary>
        /// Sets the organisation payment method
        /// </summary>
        /// <returns>The organisation payment method.</returns>
        /// <param name="paymentMethodId">payment method id token.</param>
        public async Task<bool> SetPaymentProviderPaymentMethod(string paymentMethodId)
        {
            // Follows the same pattern as SetPaymentProviderPaymentCard: true only when the
            // request does not throw.
            bool success = false;

            using (var client = new DefaultHttpClient())
            {
                string url = TypedAppConfig.Current.BaseApiUrl + "organisation/setpaymentproviderpaymentMethod/{0}";
                try
                {
                    await client.GetAsync(url, HttpMethod.Post, paymentMethodId.ToString());
                    success = true;
                }
                catch (Exception ex)
                {

                }
            }
            return success;
        }
    }
}
