// Stand-in for Xamarin.Essentials (the served netstandard build throws from every member the app uses): the
// browser, the launcher and the device's facts on this machine. Opening a web page or a file goes to
// Xamarin.Forms' Device.OpenUri, which the host carries out.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode { SystemPreferred }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => OpenAsync(uri, BrowserLaunchMode.SystemPreferred);

        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            Device.OpenUri(new Uri(uri));
            return Task.CompletedTask;
        }
    }

    public class ReadOnlyFile
    {
        public ReadOnlyFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }

    public class OpenFileRequest
    {
        public ReadOnlyFile File { get; set; }
    }

    public static class Launcher
    {
        public static Task OpenAsync(OpenFileRequest request)
        {
            Device.OpenUri(new Uri(request.File.FullPath));
            return Task.CompletedTask;
        }
    }

    public sealed class DevicePlatform
    {
        public static DevicePlatform Android { get; } = new DevicePlatform();

        internal static DevicePlatform Unknown { get; } = new DevicePlatform();

        DevicePlatform()
        {
        }
    }

    // This machine is neither Android nor iOS.
    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Unknown;

        public static Version Version => Environment.OSVersion.Version;
    }
}
