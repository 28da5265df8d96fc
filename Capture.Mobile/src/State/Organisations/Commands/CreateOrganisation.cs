/*
 * Command with the id, name and url of a new organisation; OrganisationStore.Handle turns it into
 * one OrganisationCreated event carrying the same values.
 */
using System;

namespace Capture.Mobile.State.Organisations.Commands
{
    public class CreateOrganisation : WELVOTO.Mobile.Core.State.IDomainCommand<OrganisationStore>
    {
        public readonly Guid Id;
        public readonly string Name;
        public readonly string Url;

        public CreateOrganisation(Guid id, string name, string url)
        {
            this.Id = id;
            this.Name = name;
            this.Url = url;
        }
    }
}
