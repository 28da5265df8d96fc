// Stand-in for Microsoft App Center with Analytics and Crashes (telemetry; not served here): no telemetry service
// can be had on this machine, so this takes the calls the app makes and sends nothing. There are never crash
// reports waiting, so it never asks for the user's confirmation.
using System;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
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

        public static void NotifyUserConfirmation(UserConfirmation confirmation)
        {
        }
    }
}
