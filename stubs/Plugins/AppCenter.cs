// Stand-in for Microsoft App Center with Analytics and Crashes (telemetry; not served here): no telemetry service
// can be had on this machine, so this takes the calls the app makes and sends nothing. The crash reports waiting
// are the ones the host kept of the app's unhandled exceptions (<CAPTURE_DATA_DIR>/crash-reports.txt): at start
// the app is asked whether to wait for the user's confirmation, and the reports go (nowhere) once it is given.
using System;
using System.IO;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
            if (Array.IndexOf(services, typeof(Crashes.Crashes)) >= 0 && File.Exists(Crashes.Crashes.Reports)
                && !(Crashes.Crashes.ShouldAwaitUserConfirmation?.Invoke() ?? false))
                Crashes.Crashes.NotifyUserConfirmation(Crashes.UserConfirmation.Send);
        }

        public static void SetUserId(string userId)
        {
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public enum UserConfirmation { DontSend, Send, AlwaysSend }

    public delegate bool ShouldAwaitUserConfirmationCallback();

    public static class Crashes
    {
        public static ShouldAwaitUserConfirmationCallback ShouldAwaitUserConfirmation { get; set; }

        internal static string Reports => Path.Combine(Environment.GetEnvironmentVariable("CAPTURE_DATA_DIR") ?? "", "crash-reports.txt");

        /// <summary>Sends the waiting reports (there is nowhere to send them) or drops them: either way they are gone.</summary>
        public static void NotifyUserConfirmation(UserConfirmation confirmation)
        {
            File.Delete(Reports);
        }
    }
}
