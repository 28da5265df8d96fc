/*
 * Turns enum member names into space-separated words, and decides whether the API server is worth
 * contacting by checking the configured base URL, the network connection and whether the host is
 * reachable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using Plugin.Connectivity;
using WELVOTO.Mobile.Core.State;


namespace WELVOTO.Mobile.Core.Utils
{
    public class Common
    {
        public static List<string> ConvertEnumToReadableList<T>(params T[] ignoreValues) where T : struct
        {
            var results = new List<string>();

            // Zero-width match before each capital except at the start: "NotStarted" becomes "Not
            // Started", and "ABC" becomes "A B C".
            Regex r = new Regex("(?!^)(?=[A-Z])");

            foreach (T state in Enum.GetValues(typeof (T)))
            {
                // Calling with no arguments gives an empty array, so every value is kept.
                if (ignoreValues == null || !ignoreValues.Contains(state))
                {
                    string readable = r.Replace(state.ToString(), " ");
                    results.Add(readable);
                }
            }

            return results;
        }

        /// <summary>
        /// Check if it's safe to contact server
        /// </summary>
        /// <returns></returns>
        public static async Task<bool> CanContactServer()
        {
            if (DeviceSettings.Instance?.ApiBaseUrl == null) return false;

            //If we have no data connection or the server is unreachable don't bother trying to proceed
            if (!CrossConnectivity.Current.IsConnected) return false;

            // A non-absolute ApiBaseUrl makes the Uri constructor throw.
            return await CrossConnectivity.Current.IsRemoteReachable(new Uri(DeviceSettings.Instance.ApiBaseUrl).Host, 80, 5000);
        }
    }
}
