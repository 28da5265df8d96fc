/*
 * Holds configuration error codes as const strings. Each value is "Config." followed by the
 * field's own name, so a field and its value always correspond one to one.
 */
namespace Capture.Mobile.Shared.Validation
{
    public class ConfigError
    {
        #region Config validation
        public const string OrganisationConfigurationNotFound = "Config.OrganisationConfigurationNotFound";
        public const string MemberSubscriptionOptionNotFound = "Config.MemberSubscriptionOptionNotFound";
        public const string WebAppBaseUrlNotFound = "Config.WebAppBaseUrlNotFound";
        public const string AppSettingNotFound = "Config.AppSettingNotFound";
        public const string RegularExpressionNotFound = "Config.RegularExpressionNotFound";
        /// <summary>
        /// Names a null organisation summary rather than a missing setting.
        /// </summary>
        public const string OrganisationSummaryIsNull = "Config.OrganisationSummaryIsNull";
        #endregion
    }
}
