// Stand-in for the OneSignal SDK (push messages; not served here): a push service can't be had on this machine, so
// this takes the set-up calls the app makes and never delivers a message.
using System.Collections.Generic;
using Com.OneSignal.Abstractions;

namespace Com.OneSignal.Abstractions
{
    public enum LOG_LEVEL { NONE, VERBOSE }

    public enum OSInFocusDisplayOption { Notification }

    public static class IOSSettings
    {
        public const string kOSSettingsKeyAutoPrompt = "kOSSettingsKeyAutoPrompt";
        public const string kOSSettingsKeyInAppLaunchURL = "kOSSettingsKeyInAppLaunchURL";
    }
}

namespace Com.OneSignal
{
    public class OneSignal
    {
        public static OneSignal Current { get; } = new OneSignal();

        public void SetLogLevel(LOG_LEVEL logLevel, LOG_LEVEL visualLevel)
        {
        }

        public Builder StartInit(string appId) => new Builder();

        public void RegisterForPushNotifications()
        {
        }

        public class Builder
        {
            public Builder Settings(Dictionary<string, bool> settings) => this;

            public Builder InFocusDisplaying(OSInFocusDisplayOption display) => this;

            public void EndInit()
            {
            }
        }
    }
}
