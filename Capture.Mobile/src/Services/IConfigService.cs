/*
 * Declares asynchronous retrieval of app configuration, organisation details, subscription options
 * filtered by organisation type and market, and a market-specific Stripe public API key.
 */
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using System.Collections.Generic;
using System.Threading.Tasks;
using Capture.Mobile.Shared;

namespace Capture.Mobile.Services
{
    public interface IConfigService
    {
        Task<Config> GetConfig();
        Task<OrganisationDetails> GetOrgInfo();
        Task<List<MemberSubscriptionOption>> GetMemberSubscriptionInfo(OrganisationType orgType, Market market);
        Task<string> GetStripeApiPublicKey(Market market);
    }
}
