using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using CaptureApi;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace Capture.Tests
{
    /// <summary>
    /// One run of the app as the README starts it: the backend stand-in on a loopback address of its own
    /// (127.0.0.N:80, held in this process so that tests can read what it holds), then the host stand-in in a
    /// child process with a fresh data folder, driven by the host's typed commands.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        static int _lastAddress = Environment.ProcessId % 200;
        readonly string _address;
        Process _host;
        readonly StringBuilder _output = new StringBuilder();
        readonly string _dataDir;

        /// <summary>A 1x1 PNG, as a picture in the gallery.</summary>
        public static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8DwHwAFBQIAX8jx0gAAAABJRU5ErkJggg==");

        /// <summary>The phone's gallery and files (CAPTURE_PICK_DIR): a pick takes a file from here; none is a cancel.</summary>
        public string PickDir { get; }

        public AppSession()
        {
            Server = StartServer(out _address);
            Store = Server.Services.GetRequiredService<Store>();
            _dataDir = Directory.CreateTempSubdirectory("capture-").FullName;
            PickDir = Directory.CreateDirectory(Path.Combine(_dataDir, "gallery")).FullName;
            _host = StartHost();
        }

        /// <summary>The server stand-in on the next loopback address that is free (other test runs may hold some).</summary>
        internal static WebApplication StartServer(out string address)
        {
            while (true)
            {
                // Test runs side by side each take a free loopback address, above those that other tests fix (.20, .77).
                address = "127.0.0." + (100 + Interlocked.Increment(ref _lastAddress) % 150);
                try
                {
                    return Program.Start($"http://{address}:80", Path.Combine(AppContext.BaseDirectory, "seed.json"));
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>Quits the app and starts it again on the same data folder, as a user reopens it; offline, the
        /// phone has no network at all (a network namespace of its own, with no interface up).</summary>
        public AppSession Restart(bool offline = false)
        {
            Quit();
            lock (_output) _output.Clear();
            _host = StartHost(offline);
            return this;
        }

        Process StartHost(bool offline = false)
        {
            var start = new ProcessStartInfo(offline ? "unshare" : "dotnet", (offline ? "-n dotnet " : "") + "\"" + HostDll + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.Environment["CAPTURE_DATA_DIR"] = _dataDir;
            start.Environment["CAPTURE_BASE_API_URL"] = $"http://{_address}/api/";
            start.Environment["CAPTURE_SYNC_URL"] = $"http://{_address}/";
            start.Environment["CAPTURE_PICK_DIR"] = PickDir;
            var host = Process.Start(start);
            host.OutputDataReceived += (s, e) => { lock (_output) _output.AppendLine(e.Data); };
            host.ErrorDataReceived += (s, e) => { lock (_output) _output.AppendLine(e.Data); };
            host.BeginOutputReadLine();
            host.BeginErrorReadLine();
            return host;
        }

        public WebApplication Server { get; }

        /// <summary>What the server holds.</summary>
        public Store Store { get; }

        /// <summary>Everything the host printed so far.</summary>
        public string Output { get { lock (_output) return _output.ToString(); } }

        /// <summary>The last screen the host printed: from its last title line on.</summary>
        public string Screen
        {
            get
            {
                var text = Output;
                var start = text.LastIndexOf("\n== ", StringComparison.Ordinal);
                return start < 0 ? text : text.Substring(start + 1);
            }
        }

        /// <summary>Sends one command line, as a user types it into the host.</summary>
        public AppSession Send(string command)
        {
            _host.StandardInput.WriteLine(command);
            return this;
        }

        /// <summary>Waits until the last screen shows every one of the texts; fails with what it shows.</summary>
        public string WaitFor(params string[] texts)
        {
            var until = DateTime.UtcNow.AddSeconds(60);
            while (DateTime.UtcNow < until)
            {
                var screen = Screen;
                if (texts.All(screen.Contains))
                    return screen;
                if (_host.HasExited)
                    break;
                Thread.Sleep(100);
            }
            throw new Xunit.Sdk.XunitException($"The screen never showed '{string.Join("', '", texts)}'. Output:\n{Output}");
        }

        /// <summary>Waits until the condition on what the server holds comes true (read under the store's lock).</summary>
        public void Until(Func<bool> condition)
        {
            for (var until = DateTime.UtcNow.AddSeconds(60); DateTime.UtcNow < until; Thread.Sleep(100))
                lock (Store)
                    if (condition())
                        return;
            throw new Xunit.Sdk.XunitException("The server never got there. Output:\n" + Output);
        }

        /// <summary>Sends a command and waits for the texts.</summary>
        public string Do(string command, params string[] texts) => Send(command).WaitFor(texts);

        /// <summary>A fresh install registers this device with a seeded organisation's code (the nursery's, or the
        /// pre-school's with neither classes nor curricula) and comes to the staff picker.</summary>
        public AppSession Register(int organisation = 0)
        {
            var org = Store.Organisations[organisation];
            WaitFor("[Register device]");
            Do("tap Register device", "[Ready]");
            Do("tap Ready", "Registration code");
            Send("type Device name = Front desk");
            Send("type Registration code = " + org.RegistrationCode);
            Do("tap Register", org.Employees.Select(e => $"{e.FirstName[0]}{e.LastName[0]}").ToArray());
            return this;
        }

        /// <summary>Registers the device, then signs in as the staff member with these initials (first PIN set).</summary>
        public AppSession SignIn(string initials = "SG", string pin = "1234", int organisation = 0)
        {
            Register(organisation);
            Do("tap " + initials, "PIN number");
            Send("type UserPin = " + pin);
            Do("tap Confirm PIN", "(menu)");
            return this;
        }

        /// <summary>The host stand-in's program, built beside these tests in the same configuration.</summary>
        internal static string HostDll => Path.Combine(Root, "stubs", "Host", "bin",
            new DirectoryInfo(Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory)).Parent.Name, "net10.0", "Capture.Host.dll");

        /// <summary>Signed in, the user logs out and the phone loses its network; the PIN kept on the device signs
        /// in again.</summary>
        public AppSession SignInOffline(string initials = "SG", string pin = "1234")
        {
            Do("menu", "Logout");
            Do("tap Logout", initials);
            Restart(offline: true).Do("tap " + initials, "[Login]");
            Send("type UserPin = " + pin).Do("tap Login", "(menu)");
            return this;
        }

        static string Root
        {
            get
            {
                var dir = new DirectoryInfo(AppContext.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "Capture.sln")))
                    dir = dir.Parent;
                return dir.FullName;
            }
        }

        void Quit()
        {
            try
            {
                if (!_host.HasExited)
                {
                    Send("quit");
                    if (!_host.WaitForExit(5000))
                        _host.Kill(true);
                }
            }
            catch (IOException)
            {
            }
        }

        public void Dispose()
        {
            Quit();
            Server.DisposeAsync().AsTask().Wait();
            Directory.Delete(_dataDir, true);
        }
    }
}
