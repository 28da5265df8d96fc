/*
 * Event carrying a new organisation summary, keyed by the summary's Id; the constructor reads that
 * Id, so the summary must be non-null.
 */
using Capture.Mobile.Shared.ReadModels;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Organisations.Events
{
    public class OrganisationCreated : Event
    {
        public readonly OrganisationSummary Organisation;

        public OrganisationCreated(OrganisationSummary organisation)
        {
            this.Id = organisation.Id;
            this.Organisation = organisation;
        }
    }
}
