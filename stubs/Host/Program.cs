// Stand-in for the app's Android head (MainActivity in Capture.Mobile.Droid, which can't build here): the
// program's start on this machine. It sets up Xamarin.Forms without Android, registers the
// platform's services, loads the app and passes typed commands in as touches.
using System;
using System.IO;
using System.Linq;
using Capture.Mobile;
using Capture.Mobile.CustomPages;
using Capture.Mobile.Views.LoggedOutViews;
using System.Threading;
using WELVOTO.Mobile.Core.DependencyServices;
using WELVOTO.Mobile.Core.Services;
using Xamarin.Forms;

namespace Capture.Host
{
    public static class Program
    {
        static Timer _periodic;

        /// <summary>
        /// Sets up Forms and the platform's services, then creates and starts the app. Settings come
        /// from the environment: CAPTURE_DATA_DIR (the app's files; a fresh folder is a fresh
        /// install), CAPTURE_BASE_API_URL and CAPTURE_SYNC_URL (read by the app), CAPTURE_PICK_DIR
        /// (read by the camera, gallery and file picker stand-ins).
        /// </summary>
        public static Screen Start(Func<Application> createApp, Action<string> changed = null)
        {
            var dataDir = Environment.GetEnvironmentVariable("CAPTURE_DATA_DIR");
            if (string.IsNullOrEmpty(dataDir))
            {
                dataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Capture");
                Environment.SetEnvironmentVariable("CAPTURE_DATA_DIR", dataDir);
            }
            Directory.CreateDirectory(dataDir);

            var loop = new MainLoop();
            Platform.Init(loop);
            DependencyService.Register<IImageHelper, ImageHelper>();
            DependencyService.Register<IStripeHelper, StripeHelper>();
            DependencyService.Register<ILocalise, Localise>();
            // The app's package holds 006, whose [assembly: Dependency] gives ISCAStripeHelper; the host
            // names none of its types, so it is loaded here as the phone loads the package.
            System.Reflection.Assembly.Load("WELVOTO.Mobile.DroidSCA");

            var screen = new Screen(loop);
            if (changed != null)
            {
                screen.Changed += changed;
            }
            screen.BackPressed = BackPressed;
            screen.Load(createApp);

            // The periodic service's alarm: at once, then every 90 s, it works through the write queue.
            _periodic?.Dispose();
            _periodic = new Timer(_ => RestTaskProcessor.Instance.Process(), null, TimeSpan.Zero, TimeSpan.FromSeconds(90));
            return screen;
        }

        /// <summary>
        /// MainActivity.OnBackPressed: a page's own back action takes the press, and on the splash and
        /// login pages the back button is ignored.
        /// </summary>
        static bool BackPressed()
        {
            var lastPage = Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault();
            if (lastPage is CaptureContentPage currentPage)
            {
                currentPage.CustomBackButtonAction?.Invoke();
                return currentPage.CustomBackButtonAction != null;
            }
            return lastPage is SplashPage || lastPage is Login;
        }

        static int Main()
        {
            using (var screen = Start(() => new App(), text => Console.WriteLine(Environment.NewLine + text)))
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    try
                    {
                        if (!screen.Run(line))
                        {
                            break;
                        }
                    }
                    catch (Exception e) when (e is TouchException || e is FormatException)
                    {
                        Console.WriteLine("[host] " + e.Message);
                    }
                }
            }
            return 0;
        }
    }
}
