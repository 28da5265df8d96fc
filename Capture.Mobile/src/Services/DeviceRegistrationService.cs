/*
 * Registers this device with the organisation by posting the given name and hardware details to
 * the registration endpoint. The hardware details come from the cross-platform device-info plugin.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using WELVOTO.Mobile.Core.Extensions;
using Capture.Mobile.Services.LocalModels;

namespace Capture.Mobile.Services
{
    public class DeviceRegistrationService : IDeviceRegistrationService
    {
        public async Task<bool> RegisterDevice(string registrationCode, Guid deviceId, string deviceName)
        {
            var info = new Shared.ReadModels.DeviceInfo
            {
                Description = deviceName,
                Version = Plugin.DeviceInfo.CrossDeviceInfo.Current.Version,
                Model = Plugin.DeviceInfo.CrossDeviceInfo.Current.Model,
                Platform = Plugin.DeviceInfo.CrossDeviceInfo.Current.Platform.ToString(),
                Idiom = Plugin.DeviceInfo.CrossDeviceInfo.Current.Idiom.ToString()
            };

            using (var client = new DefaultHttpClient())
            {
                // The {0} placeholder stays in the URL; deviceId and registrationCode are passed
                // to GetAsync after the body, and the string response is discarded.
                string endpoint = TypedAppConfig.Current.BaseApiUrl + "organisation/registration/{0}";
                await client.GetAsync<string, Shared.ReadModels.DeviceInfo>(endpoint, HttpMethod.Post, info, deviceId, registrationCode);
            }

            // True is returned whenever the post completes; an exception from the request reaches
            // the caller instead of giving false.
            return true;
        }

    }
}
