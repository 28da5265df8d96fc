/*
 * Declares device registration from a code, a device Guid and a name, returning a bool result.
 */
using System;
using System.Threading.Tasks;

namespace Capture.Mobile.Services
{
    public interface IDeviceRegistrationService
    {
        Task<bool> RegisterDevice(string registrationCode, Guid deviceId, string deviceName);
    }
}
