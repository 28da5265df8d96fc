// Stand-in for Xamarin.Forms' Android platform set up by Forms.Init: the device services that
// Xamarin.Forms asks of a platform (main thread, timers, named sizes, system styles, screen
// metrics), answered for this machine with a phone's values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Capture.Host
{
    public static class Platform
    {
        /// <summary>Does what Forms.Init does on the phone: the app can then create pages.</summary>
        public static void Init(MainLoop loop)
        {
            Device.PlatformServices = new PlatformServices(loop);
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
        }
    }

    sealed class PlatformServices : IPlatformServices
    {
        static readonly HttpClient Http = new HttpClient();
        readonly MainLoop _loop;

        public PlatformServices(MainLoop loop) => _loop = loop;

        public bool IsInvokeRequired => !_loop.IsMainThread;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _loop.Post(action);

        public void StartTimer(TimeSpan interval, Func<bool> callback) => _loop.StartTimer(interval, callback);

        public Ticker CreateTicker() => new LoopTicker(_loop);

        // The app's own assemblies (those of the host's load context) with all that they reference, so that DependencyService finds
        // every [assembly: Dependency], as Forms.Init's list does on the phone.
        public Assembly[] GetAssemblies()
        {
            var found = System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(GetType().Assembly).Assemblies.ToDictionary(a => a.FullName);
            var pending = new Queue<Assembly>(found.Values);
            while (pending.Count > 0)
            {
                foreach (var name in pending.Dequeue().GetReferencedAssemblies().Where(n => !found.ContainsKey(n.FullName)))
                {
                    try
                    {
                        var assembly = Assembly.Load(name);
                        found[name.FullName] = assembly;
                        pending.Enqueue(assembly);
                    }
                    catch (IOException)
                    {
                        found[name.FullName] = null;
                    }
                }
            }
            return found.Values.Where(a => a != null).ToArray();
        }

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }
        }

        // Android's sizes in device-independent units.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 18;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await Http.GetAsync(uri, cancellationToken);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync() : null;
        }

        // The app's own store (UriImageSource keeps its image cache there): a folder under CAPTURE_DATA_DIR.
        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStorage(Path.Combine(Environment.GetEnvironmentVariable("CAPTURE_DATA_DIR"), "IsolatedStorage"));

        // The phone would open the browser; here the address is shown.
        public void OpenUriAction(Uri uri) => Console.WriteLine("[open] " + uri);

        public void QuitApplication() => Console.WriteLine("[quit]");

        // Nothing is drawn, so a view measures as empty.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);
    }

    sealed class FolderStorage : IIsolatedStorageFile
    {
        readonly string _root;

        public FolderStorage(string root) => _root = Directory.CreateDirectory(root).FullName;

        string Full(string path) => Path.Combine(_root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    // Animation frames every 16 ms on the main thread while an animation runs.
    sealed class LoopTicker : Ticker
    {
        readonly MainLoop _loop;
        bool _running;

        public LoopTicker(MainLoop loop) => _loop = loop;

        protected override void EnableTimer()
        {
            if (_running)
            {
                return;
            }
            _running = true;
            _loop.StartTimer(TimeSpan.FromMilliseconds(16), () =>
            {
                if (_running)
                {
                    SendSignals(-1);
                }
                return _running;
            });
        }

        protected override void DisableTimer() => _running = false;
    }

    // A phone screen of 360 x 640 units at three pixels a unit, held upright.
    sealed class PhoneInfo : DeviceInfo
    {
        public PhoneInfo() => CurrentOrientation = DeviceOrientation.Portrait;

        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    // The system styles a platform offers under Device.Styles' keys.
    sealed class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var sizes = new Dictionary<string, NamedSize>
            {
                [Device.Styles.TitleStyleKey] = NamedSize.Title,
                [Device.Styles.SubtitleStyleKey] = NamedSize.Subtitle,
                [Device.Styles.BodyStyleKey] = NamedSize.Body,
                [Device.Styles.CaptionStyleKey] = NamedSize.Caption,
                [Device.Styles.ListItemTextStyleKey] = NamedSize.Medium,
                [Device.Styles.ListItemDetailTextStyleKey] = NamedSize.Small,
            };
            var resources = new ResourceDictionary();
            foreach (var size in sizes)
            {
                var style = new Style(typeof(Label));
                style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(size.Value, typeof(Label)) });
                resources.Add(size.Key, style);
            }
            return resources;
        }
    }
}
