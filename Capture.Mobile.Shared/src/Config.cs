/*
 * Holds app-wide settings that are passed in once through the Config constructor: server address,
 * organisation type, market, enabled features, target tree ids, string settings and pattern maps,
 * commission and VAT figures, and store version strings. Features and TargetTrees are named list
 * types over Feature values and Guids. Most properties have private setters, so after construction
 * only BaseUrl and RegularExpressions can be replaced from outside.
 */
namespace Capture.Mobile.Shared
{
    using System;
    using System.Collections.Generic;
    using Capture.Mobile.Shared.Enums;

    public class Features : List<Feature>
    {
    }

    public class TargetTrees : List<Guid>
    {
    }

    public class Config
    {
        /// <summary>
        /// Stores each argument as given, with no null or range checks. The lists and dictionaries
        /// are kept by reference, so later changes to the caller's instances show through these
        /// properties.
        /// </summary>
        public Config(
            string baseUrl,
            OrganisationType organisationType,
            Market market,
            Features features,
            TargetTrees targetTrees,
            Dictionary<string, string> appSettings,
            Dictionary<string, string> regularExpressions,
            decimal commissionPercent,
            decimal commissionAdditionalFixedAmount,
            decimal vatPercentage,
            string playStoreVersion,
            string appStoreVersion)
        {
            this.BaseUrl = baseUrl;
            this.OrganisationType = organisationType;
            this.Market = market;
            this.Features = features;
            this.TargetTrees = targetTrees;
            this.AppSettings = appSettings;
            this.RegularExpressions = regularExpressions;
            this.CommissionPercent = commissionPercent;
            this.CommissionAdditionalFixedAmount = commissionAdditionalFixedAmount;
            this.VatPercentage = vatPercentage;
            this.PlayStoreVersion = playStoreVersion;
            this.AppStoreVersion = appStoreVersion;
        }

        /// <summary>
        /// Has a public setter, so the server address can be changed after construction.
        /// </summary>
        public string BaseUrl { get; set; }
        public OrganisationType OrganisationType { get; private set; }
        public Market Market { get; private set; }
        public Features Features { get; private set; }
        public TargetTrees TargetTrees { get; private set; }
        public Dictionary<string, string> AppSettings { get; private set; }
        public Dictionary<string, string> RegularExpressions { get; set; }
        public decimal CommissionPercent { get; private set; }
        public decimal CommissionAdditionalFixedAmount { get; private set; }
        public decimal VatPercentage { get; private set; }
        public string PlayStoreVersion { get; private set; }
        public string AppStoreVersion { get; private set; }
    }
}
