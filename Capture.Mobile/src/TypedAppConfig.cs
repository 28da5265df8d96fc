namespace Capture.Mobile
{
    /// <summary>
    /// Created on the first read of Current and reused on later reads.
    /// </summary>
    public class TypedAppConfig
    {
        static TypedAppConfig _current;
        public static TypedAppConfig Current => _current ?? (_current = new TypedAppConfig());


        /// <summary>
        /// These three URLs read the environment on every access, and fall back to the built-in
        /// address only when the variable is unset.
        /// </summary>
        public string BaseApiUrl => System.Environment.GetEnvironmentVariable("CAPTURE_BASE_API_URL") ?? @"https://api.nursery-service.example/api/";
        public string SyncUrl => System.Environment.GetEnvironmentVariable("CAPTURE_SYNC_URL") ?? @"https://api.nursery-service.example/";
        public string SpeedTestUrl => System.Environment.GetEnvironmentVariable("CAPTURE_SPEED_TEST_URL") ?? @"https://static.downloads.example/1024kb.jpg";

        public string AppId => @"CaptureForNurseries";

        public string Region => @"UK";

        public string AmplitudeUrl => @"https://api.amplitude.com/httpapi";

        public string TermsAndConditionsVersion => @"TermsAndConditionsVersion";
        public string TermsAndConditionsNurseryUrl => @"TandCNurseryUrl";

        public string PlayStoreUrl => @"https://play.google.com/store/apps/details?id=com.example.familiesapp";

        public string AppStoreUrl => @"https://itunes.apple.com/gb/app/capture-for-nurseries/id0000000000?mt=8";

        #region Stripe
        public string StripeApiPublicKey => @"StripeLivePublicKey";
        public string StripeOverrideKey => @"StripeTestPublicKey";
        #endregion

        #region OneSignal
        /// <summary>
        /// The flag is a string, so callers compare text rather than a bool.
        /// </summary>
        public string ONESIGNAL_ENABLED => @"true";
        public string ONESIGNAL_IOS_APP_ID => @"YOUR_ONESIGNAL_IOS_APP_ID";
        public string ONESIGNAL_ANDROID_APP_ID => @"YOUR_ONESIGNAL_ANDROID_APP_ID";
        #endregion

        #region App Center
        public string APP_CENTER_IOS_APP_ID => @"YOUR_APP_CENTER_IOS_APP_ID";
        public string APP_CENTER_ANDROID_APP_ID => "YOUR_APP_CENTER_ANDROID_APP_ID";
        #endregion

    }
}
