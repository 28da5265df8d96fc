/*
 * Hosts the Xamarin.Forms app in a single Android activity and wires platform services around it.
 * OnCreate sets the toolbar layouts, warns about secondary user profiles, optionally starts push
 * notifications and crash and analytics reporting, initialises plugins, and loads the Forms App.
 * OnStart launches a periodic background service and schedules an alarm to repeat it, and OnResume
 * requests storage and camera permissions. Back and toolbar-up presses are routed to the current
 * page's custom back action. The screen is held in portrait unless a message enables rotation.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Net;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Com.OneSignal;
using Com.OneSignal.Abstractions;

using Capture.Common;
using Capture.Mobile;
using Capture.Mobile.CustomPages;
using Capture.Mobile.Droid.Services;
using Capture.Mobile.Views.LoggedOutViews;

using Plugin.CurrentActivity;
using Plugin.DownloadManager;
using Plugin.Permissions;

using Xamarin;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

using FFImageLoading.Forms.Platform;

using AsNum.XFControls.Droid;

using SQLitePCL;




using App.Droid.CustomRenderers;

using WELVOTO.Mobile.Droid.DependencyServicesImpl;

using Xamarin.Essentials;



namespace Capture.Mobile.Droid
{
    [Preserve]
    public static class LinkerPreserve
    {
        static LinkerPreserve()
        {
            //DUMMY INSTANCE TO PREVENT LINKER FROM STRIPPING Akavache
            throw new Exception(typeof(Akavache.Sqlite3.SQLitePersistentBlobCache).FullName);
        }
    }

    /// <summary>
    /// The Xamarin linker matches this attribute by name, so declaring it here lets this assembly
    /// mark types to keep.
    /// </summary>
    public class PreserveAttribute : Attribute
    {
        public PreserveAttribute()
        {
        }
    }

    [Activity(Label = "@string/app_name", Icon = "@drawable/icon", Theme = "@style/MainTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// Set by the EnableRotation and DisableRotation messages; while it is false, every
        /// configuration change re-locks the activity to portrait.
        /// </summary>
        private bool _allowLandscape = false;

        /// <summary>
        /// Created in OnStart and then used by ScheduleBackgroundServices and IsAlarmSet, so those
        /// two must run after OnStart has set it.
        /// </summary>
        private Intent _periodicServiceIntent;


        protected override void OnCreate(Bundle bundle)
        {

            // These layout resources must be assigned before base.OnCreate, which inflates the tab
            // bar and toolbar from them.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            WarnIfMultiUserEnvironment();

            base.OnCreate(bundle);

            if (TypedAppConfig.Current.ONESIGNAL_ENABLED != null)
            {
                // The config value is a string, and push is enabled only when it reads "true" in
                // any letter case, so any other text leaves notifications off.
                if (TypedAppConfig.Current.ONESIGNAL_ENABLED.Equals(true.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    // Logs everything to logcat but shows no on-screen debug alerts.
                    OneSignal.Current.SetLogLevel(Com.OneSignal.Abstractions.LOG_LEVEL.VERBOSE, Com.OneSignal.Abstractions.LOG_LEVEL.NONE);

                    var appId = TypedAppConfig.Current.ONESIGNAL_ANDROID_APP_ID;

                    // Auto-prompt is off and launch URLs are not opened in an in-app browser.
                    // Notifications that arrive while the app is in focus are still shown in the
                    // notification tray.
                    OneSignal.Current.StartInit(appId)
                    .Settings(new Dictionary<string, bool>() { { "kOSSettingsKeyAutoPrompt", false }, { "kOSSettingsKeyInAppLaunchURL", false } })
                    .InFocusDisplaying(OSInFocusDisplayOption.Notification)
                    .EndInit();

                    OneSignal.Current.RegisterForPushNotifications();
                }
            }


            // Crash and analytics reporting start only on Android 5 or later.
            if (DeviceInfo.Version.Major >= 5)
            {
                AppCenter.Start(TypedAppConfig.Current.APP_CENTER_ANDROID_APP_ID,
                                typeof(Analytics)
                              , typeof(Crashes)
                              );
            }

            Xamarin.Essentials.Platform.Init(this, bundle);

            Downloaded();

            SetIoc();

            SetRotation();

            Batteries_V2.Init();

            CachedImageRenderer.Init(false);

            AsNumAssemblyHelper.HoldAssembly();

            // A value of zero makes service points re-resolve host names instead of reusing cached
            // DNS entries.
            System.Net.ServicePointManager.DnsRefreshTimeout = 0;

            // Forms.Init has to run before the App is constructed and loaded.
            Forms.Init(this, bundle);
            LoadApplication(new App());
        }

        /// <summary>
        /// Returns true only on Android 6 (API 23) or later, when the running profile is not the
        /// device's system user; older versions are always treated as single-user.
        /// </summary>
        static bool IsMultiUserEnvironment(Android.Content.Context ctx)
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.M)
            {
                return false;
            }
            UserManager userManager = (UserManager)ctx.GetSystemService(Context.UserService);
            return !userManager.IsSystemUser;
        }

        void WarnIfMultiUserEnvironment()
        {
            if (!IsMultiUserEnvironment(ApplicationContext))
            {
                return;
            }
            var alert = new AlertDialog.Builder(this).Create();


            // The dialog does not block startup, and OK only dismisses it.
            alert.SetButton("OK", (s, ev) =>
            {
            });
            alert.SetTitle("Warning");
            alert.SetMessage("Detected non-admin user profile.\nThis is unsupported on this version of Capture and continuing may cause unexpected behaviour.");
            alert.Show();
        }

        private void Downloaded()
        {
            // Each download is saved in the app's external Downloads folder under the last segment
            // of its URL path; for example, a path of /files/report.pdf saves as report.pdf, while
            // a path ending in a slash gives an empty name.
            CrossDownloadManager.Current.PathNameForDownloadedFile = file =>
            {
                var filename = Android.Net.Uri.Parse(file.Url).Path.Split('/').Last();

                return Path.Combine(ApplicationContext.
                    GetExternalFilesDir(Android.OS.Environment.DirectoryDownloads).AbsolutePath, filename);
            };
        }

        protected override void OnStart()
        {
            base.OnStart();

            // A new intent is built and the service is started each time the activity becomes
            // visible.
            _periodicServiceIntent = new Intent(this, typeof(PeriodicService));


            // Starting a foregroundService
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                // From Android 8 a background start is refused, so the service is started as a
                // foreground service, which Android requires to call StartForeground shortly after
                // it starts.
                this.StartForegroundService(_periodicServiceIntent);

            }
            else
            {
                this.StartService(_periodicServiceIntent);
            }

            ScheduleBackgroundServices();
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Runs on every resume, so a declined prompt is asked again each time the activity
            // returns.
            CheckAppPermissions();
        }

        void SetIoc()
        {
            DependencyService.Register<ImageHelperImpl>();

            DependencyService.Register<StripeServiceImpl>();
        }

        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            // The toolbar inflated from the Toolbar layout becomes the action bar before
            // base.OnPostCreate runs.
            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);

            base.OnPostCreate(savedInstanceState);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                // Only a CaptureContentPage at the top of the navigation stack can override the up
                // arrow.
                CaptureContentPage currentPage = Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault() as CaptureContentPage;
                if (currentPage == null || currentPage.CustomBackButtonAction == null)
                {
                    return base.OnOptionsItemSelected(item);
                }
                currentPage?.CustomBackButtonAction.Invoke();
                // Base handling is skipped after the custom action runs, so the default up
                // navigation does not also happen.
                return false;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            // The top page of the main page's navigation stack decides what back does.
            var lastPage = Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault();
            var currentPage = lastPage as CaptureContentPage;
            if (currentPage != null)
            {
                if (currentPage?.CustomBackButtonAction != null)
                {
                    currentPage?.CustomBackButtonAction.Invoke();
                }
                else
                {
                    base.OnBackPressed();
                }
            }
            else //just leave the app alone on login pages
            {
                var page = lastPage as SplashPage;
                var login = lastPage as Login;

                // On the splash and login pages back is swallowed, so nothing happens.
                if (page == null && login == null)
                {
                    base.OnBackPressed();
                }
            }
        }

        void ScheduleBackgroundServices()
        {
            if (IsAlarmSet())
            {
                return;
            }
            // Starting the alarm
            AlarmManager manager = (AlarmManager)GetSystemService(AlarmService);
            // The pending intent wraps the service intent built in OnStart, and CancelCurrent
            // replaces any earlier matching one. On Android 8 or later it targets a
            // foreground-service start, for the same reason as in OnStart.
            PendingIntent pendingIntent = Build.VERSION.SdkInt >= BuildVersionCodes.O
                ? PendingIntent.GetForegroundService(this, 0, _periodicServiceIntent, PendingIntentFlags.CancelCurrent)
                : PendingIntent.GetService(this, 0, _periodicServiceIntent, PendingIntentFlags.CancelCurrent);
            // A trigger time of 0 on the RTC clock is already past, so the first run is due at
            // once and then repeats about every 90,000 ms (90 seconds); RTC alarms do not wake a
            // sleeping device.
            manager.SetRepeating(AlarmType.Rtc, 0, 90000L, pendingIntent);

        }

        bool IsAlarmSet()
        {
            // With NoCreate the lookup never creates a pending intent; it returns null when no
            // matching broadcast one exists.
            return PendingIntent.GetBroadcast(this, 0, _periodicServiceIntent, PendingIntentFlags.NoCreate) != null;
        }

        private void SetRotation()
        {
            if (new Configuration().Orientation != Orientation.Portrait)
            {
                RequestedOrientation = ScreenOrientation.Portrait;
            }

            // Shared code publishes these messages; enabling rotation lets the sensor choose any
            // orientation until rotation is disabled again.
            MessagingCenter.Subscribe<object>(this, "EnableRotation", (sender) =>
            {
                _allowLandscape = true;
                RequestedOrientation = ScreenOrientation.Unspecified;
            });

            MessagingCenter.Subscribe<object>(this, "DisableRotation", (sender) =>
            {
                _allowLandscape = false;
                // A blank Configuration has an undefined orientation, so this falls to the default
                // branch of OnConfigurationChanged, which now finds _allowLandscape false and
                // locks the screen back to portrait.
                OnConfigurationChanged(new Configuration());
            });
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum]Android.Content.PM.Permission[] grantResults)
        {
            // Xamarin.Essentials and Plugin.Permissions both wait on results through this
            // callback, so each one is handed every result.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            // Because the activity declares Orientation and ScreenSize changes, it is not
            // recreated on rotation and this method handles the change instead. Landscape goes
            // full screen, portrait leaves full screen, and every branch re-locks to portrait
            // unless rotation is allowed.
            switch (newConfig.Orientation)
            {
                case Android.Content.Res.Orientation.Portrait:
                    Window.ClearFlags(Android.Views.WindowManagerFlags.Fullscreen);
                    if (!_allowLandscape)
                    {
                        LockRotation(Android.Content.Res.Orientation.Portrait);
                    }

                    break;
                case Android.Content.Res.Orientation.Landscape:
                    Window.AddFlags(Android.Views.WindowManagerFlags.Fullscreen);
                    if (!_allowLandscape)
                    {
                        LockRotation(Android.Content.Res.Orientation.Portrait);
                    }

                    break;
                default:
                    if (!_allowLandscape)
                    {
                        LockRotation(Android.Content.Res.Orientation.Portrait);
                    }

                    break;
            }


        }

        /// <summary>
        /// Maps a configuration orientation to a requested screen orientation; any value other than
        /// portrait or landscape leaves the request unchanged.
        /// </summary>
        void LockRotation(Orientation orientation)
        {
            switch (orientation)
            {
                case Android.Content.Res.Orientation.Portrait:
                    RequestedOrientation = ScreenOrientation.Portrait;
                    break;
                case Android.Content.Res.Orientation.Landscape:
                    RequestedOrientation = ScreenOrientation.Landscape;
                    break;
            }
        }


        /// <summary>
        /// If permissions not yet set, set each of them now.
        /// </summary>
        void CheckAppPermissions()
        {
            // Below API 23 permissions are granted at install time, so nothing is requested.
            if ((int)Build.VERSION.SdkInt < 23)
            {
                return;
            }
            else
            {
                if (PackageManager.CheckPermission(Android.Manifest.Permission.ReadExternalStorage, PackageName) != Permission.Granted
                    && PackageManager.CheckPermission(Android.Manifest.Permission.WriteExternalStorage, PackageName) != Permission.Granted
                    && PackageManager.CheckPermission(Android.Manifest.Permission.Camera, PackageName) != Permission.Granted)
                {
                    //set all 3
                    var permissions = new string[] { Android.Manifest.Permission.ReadExternalStorage, Android.Manifest.Permission.WriteExternalStorage, Android.Manifest.Permission.Camera };
                    // Request code 1 comes back through OnRequestPermissionsResult, which forwards
                    // it to both permission helpers.
                    RequestPermissions(permissions, 1);
                }
            }

        }
    }
}
