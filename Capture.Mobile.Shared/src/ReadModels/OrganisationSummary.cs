/*
 * Describes an organisation: identity, logo file, type and market, contact and address details,
 * and whether public profile and social sharing are enabled.
 */
using System;
using WELVOTO.Mobile.Models.Transport;
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Shared.ReadModels
{
    public class OrganisationSummary : IStatefulItem
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
        /// <summary>
        /// The logo reuses ArtifactSummary, so it carries its own URL, size and reduced images.
        /// </summary>
        public ArtifactSummary Logo { get; set; }
        public OrganisationType Type { get; set; }
        public Market Market { get; set; }
        public string CountryCode { get; set; }
        public bool IsActive { get; set; }
        public string ContactName { get; set; }
        public string ContactNumber { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string AddressTown { get; set; }
        public string PostCode { get; set; }
        public string Country { get; set; }
        public string WebURL { get; set; }
        public bool PublicProfileEnabled { get; set; }
        /// <summary>
        /// Defaults to false, the same value a bool takes without an initializer.
        /// </summary>
        public bool EnableSocialMediaShare { get; set; } = false;
    }
}
