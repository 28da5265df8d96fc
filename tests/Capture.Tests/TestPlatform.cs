/*
 * Installs a stub platform into Xamarin.Forms by assigning one shared Services instance to the
 * static Device.PlatformServices, so views can be built in a test process. Because that property
 * is static, one call to Init affects every later test in the process.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Capture.Tests
{
    /// <summary>
    /// The least of a Xamarin.Forms platform that views need to be built in a test: work posted to
    /// the main thread runs at once, and the platform name is "Test". What a test never reaches throws.
    /// </summary>
    public static class TestPlatform
    {
        static readonly Services services = new Services();

        public static void Init()
        {
            // Each call assigns the same instance, so calling Init more than once is harmless.
            Device.PlatformServices = services;
        }

        class Services : IPlatformServices
        {
            /// <summary>
            /// Returning false means Forms never expects to marshal work, which matches
            /// BeginInvokeOnMainThread running the action on the caller's thread.
            /// </summary>
            public bool IsInvokeRequired => false;
            public string RuntimePlatform => "Test";
            public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;
            public void BeginInvokeOnMainThread(Action action) => action();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            /// <summary>
            /// Every named size gives 14, whatever the element type.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
            public Color GetNamedColor(string name) => Color.Default;
            /// <summary>
            /// An empty SizeRequest gives native views a zero measured size.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
            /// <summary>
            /// Any path needing a ticker, timer, stream or storage fails loudly here instead of
            /// quietly doing nothing.
            /// </summary>
            public Ticker CreateTicker() => throw new NotSupportedException();
            public string GetHash(string input) => throw new NotSupportedException();
            public string GetMD5Hash(string input) => throw new NotSupportedException();
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            public void OpenUriAction(Uri uri) => throw new NotSupportedException();
            public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
            public void QuitApplication() => throw new NotSupportedException();
        }
    }
}
