// Stand-in for Xam.Plugin.DeviceInfo (not served here): the device as this machine reports it. Its platform is
// Android, the head that the host (stubs/Host) plays, as Device.RuntimePlatform there says.
using System;
using System.Runtime.InteropServices;
using Plugin.DeviceInfo.Abstractions;

namespace Plugin.DeviceInfo.Abstractions
{
    public enum Platform { Unknown, iOS, Android, WindowsPhone, Windows, WindowsTablet, WindowsPhoneRT, Tizen, macOS }

    public enum Idiom { Unknown, Phone, Tablet, Desktop, TV, Watch, Car }

    public interface IDeviceInfo
    {
        string Id { get; }
        string Model { get; }
        string Version { get; }
        System.Version VersionNumber { get; }
        Platform Platform { get; }
        Idiom Idiom { get; }
    }
}

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        public static IDeviceInfo Current { get; } = new HostDeviceInfo();

        class HostDeviceInfo : IDeviceInfo
        {
            public string Id
            {
                get
                {
                    var machineId = "/etc/machine-id";
                    return System.IO.File.Exists(machineId) ? System.IO.File.ReadAllText(machineId).Trim() : Environment.MachineName;
                }
            }
            /// <summary>
            /// Model is this machine's OS description, not a phone model name, and Idiom below is
            /// fixed at Desktop although Platform is fixed at Android.
            /// </summary>
            public string Model => RuntimeInformation.OSDescription;
            public string Version => Environment.OSVersion.Version.ToString();
            public System.Version VersionNumber => Environment.OSVersion.Version;
            public Platform Platform => Platform.Android;
            public Idiom Idiom => Idiom.Desktop;
        }
    }
}
