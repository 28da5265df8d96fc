/*
 * Names the app-setting keys under which configuration values are looked up; each constant holds a
 * key name, not the setting's value, so changing a string here changes which setting is read.
 */
namespace Capture.Mobile.Shared.Constants
{
    public class ConfigAppSettingKeys
    {
        // Stripe keys.
        public const string StripeApiPublicKey = "StripeLivePublicKey";
        public const string StripeOverrideKey = "StripeTestPublicKey";

        // Terms and conditions key.
        public const string TermsAndConditionsVersion = "TermsAndConditionsVersion";
        /// <summary>
        /// Holds the same key string as TandCParentUrl below, so both constants read one setting.
        /// </summary>
        public const string TermsAndConditionsParentUrl = "TandCParentUrl";

        public const string OrganisationIdsForTestStripe = "OrganisationIdsForTestStripe";
        public const string TandCNurseryUrl = "TandCNurseryUrl";
        public const string TandCParentUrl = "TandCParentUrl";

        public const string AmplitudeApplicationKey = "AmplitudeApplicationKey";
        public const string NoOfDaysToConfirmEmail = "NoOfDaysToConfirmEmail";

        public const string SocialShareEnabled = "SocialShareEnabled";
        public const string ProxyPostSharedPublicUrl = "ProxyPostSharedPublicUrl";

    }
}
