using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Capture.Mobile.Services.LocalModels;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.Shared.Transport;

namespace Capture.Mobile.Services
{
    /// <summary>
    /// Calls that take a force flag can skip a cached result when it is true; the default is false.
    /// </summary>
    public interface IOrganisationService
    {
        Task<List<Guid>> GetTargetTreeIds();
        Task<List<TargetTransportSummary>> GetTargets(bool force = false);
        Task<List<AttainmentLevelTransport>> GetAttainmentLevels(Guid targetTreeId);
        Task<TargetTreeInfo> GetTargetTreeInfo(Guid targetTreeId);
        Task<List<TargetTransportSummary>> GetDefaultTargets();
        Task AddTargetTree(Guid targetTreeId);
        Task RemoveTargetTree(Guid targetTreeId);

        Task<List<MemberSummary>> GetMembersForOrganisation(bool force = false);

		Task<OrganisationPaymentProviderInfo> GetOrganisationPaymentProviderInfo();
		Task<RegisterOrganisationResponse> AddCardAndCreateOrganisation(RegisterOrganisation organisation);

        /// <summary>
        /// Returns True if the pending individual transactions will be invoiced inclusive of the transaction fee
        /// Returns False if the fee will be invoiced separately in a monthly subscription.
        /// Returns NULL if none found
        /// </summary>
        Task<bool?> IsTransactionFeesInclusive();

        Task<bool> CreateOrganisationSubscription(RegisterOrganisation organisation, RegisterOrganisationResponse registerOrganisationResponse);
        
        /// <summary>
        /// The Sca getter and the payment method setter sit alongside the card-token pair, so
        /// callers must use the matching pair.
        /// </summary>
        Task<PaymentCard> GetPaymentProviderPaymentCard();
        Task<bool> SetPaymentProviderPaymentCard(string cardToken);
        Task<PaymentCard> GetPaymentProviderPaymentCardSca();
        Task<bool> SetPaymentProviderPaymentMethod(string paymentMethodId);
    }
}
