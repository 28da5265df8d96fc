/*
 * Public profile of an organisation: name, contact details, logo artifact, postal address with the
 * country as a plain string, web address, and a flag for whether the profile is enabled. Every
 * property is settable and none is checked.
 */
using Capture.Mobile.Shared.ReadModels;
using System;

namespace Capture.Mobile.Shared.ReadModels
{
    public class OrganisationPublicProfile
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public ArtifactSummary Logo { get; set; }
        public string ContactName { get; set; }
        public string ContactNumber { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string AddressTown { get; set; }
        public string PostCode { get; set; }
        public string Country { get; set; }
        public string WebURL { get; set; }
        public bool PublicProfileEnabled { get; set; }
    }
}
