// Stand-in for Xam.Plugin.Version (not served here): the app's version is the version of the program that runs it,
// as a dotted number.
using System.Reflection;
using Version.Plugin.Abstractions;

namespace Version.Plugin.Abstractions
{
    public interface IVersion
    {
        string Version { get; }
    }
}

namespace Version.Plugin
{
    public static class CrossVersion
    {
        public static IVersion Current { get; } = new HostVersion();

        class HostVersion : IVersion
        {
            public string Version => (Assembly.GetEntryAssembly()?.GetName().Version ?? new System.Version(1, 0, 0)).ToString(3);
        }
    }
}
