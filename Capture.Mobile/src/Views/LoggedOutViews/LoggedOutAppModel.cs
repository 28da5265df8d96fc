/*
 * Picks the first logged-out page once both settings stores report Instantiated. Both LoadComplete
 * handlers and Init test both flags, so whichever happens last starts Initialize. An Interlocked
 * flag lets Initialize run at most once per instance. It reads the stored device id, may warn
 * about a newer store version, fetches organisation info for a registered device, then on the main
 * thread pushes Login if an id exists or Splash otherwise.
 */
using System;
using Xamarin.Forms;
using System.Threading.Tasks;
using Xamvvm;
using WELVOTO.Mobile.Core.State;
using WELVOTO.Mobile.Core.Sync;
using Capture.Mobile.Common;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.Services;

namespace Capture.Mobile.Views.LoggedOutViews
{
    public class LoggedOutAppModel : SplashPageModelBase
    {
        public LoggedOutAppModel()
        {
            // Either settings store may finish loading first, so both events are handled and each
            // handler checks both flags.
            DeviceSettings.Instance.LoadComplete += DeviceSettings_LoadComplete;
            CaptureSettings.Instance.LoadComplete += CaptureSettings_LoadComplete;
        }

        private async void DeviceSettings_LoadComplete(object sender, System.EventArgs e)
        {
            if(DeviceSettings.Instance.Instantiated && CaptureSettings.Instance.Instantiated)
                await Initialize();
        }

        private async void CaptureSettings_LoadComplete(object sender, System.EventArgs e)
        {
            //This is used if the async settings initializes after the page
            if (DeviceSettings.Instance.Instantiated && CaptureSettings.Instance.Instantiated)
                await Initialize();


        }

        async Task<bool> VersionOutdated()
        {
            try
            {
                // The network check runs only when the saved timestamp is more than one day before
                // the current UTC time.
                if(await LocalStorage.GetSingleValueByKeyAsync<DateTime>("LastVersionCheckDateTime") < DateTime.UtcNow.AddDays(-1))
                {
                    
                    var configService = new ConfigService();
                    var configModel = await configService.GetConfig();
                    var currentAppVersion = Version.Plugin.CrossVersion.Current.Version.Split('.');
                    // Starts empty. If the platform's store version is null, bound becomes 0, the
                    // loop does nothing and the app counts as current.
                    var latestAppVersion = new System.Collections.Generic.List<string>().ToArray();

                    if (configModel != null)
                    {
                        if (Plugin.DeviceInfo.CrossDeviceInfo.Current.Platform == Plugin.DeviceInfo.Abstractions.Platform.Android)
                        {
                            if (configModel.PlayStoreVersion != null)
                                latestAppVersion = configModel.PlayStoreVersion.Split('.');
                        }
                        else
                        {
                            if (configModel.AppStoreVersion != null)
                                latestAppVersion = configModel.AppStoreVersion.Split('.');
                        }

                        // Parts are compared only up to the shorter length. For example, 1.4.2
                        // against 1.5 gives 1=1, then 4<5, so outdated. 1.5.0 against 1.5 is equal
                        // over two parts, so not outdated. 2.0 against 1.9 stops at 2>1.
                        int bound = currentAppVersion.Length;
                        if (latestAppVersion.Length < bound)
                            bound = latestAppVersion.Length;
                        for (int i = 0; i < bound; i++)
                        {
                            // int.Parse throws on a non-numeric part. The empty catch then returns
                            // false without saving the timestamp, so the check repeats next time.
                            if (int.Parse(currentAppVersion[i]) < int.Parse(latestAppVersion[i]))
                                return true;
                            if (int.Parse(currentAppVersion[i]) > int.Parse(latestAppVersion[i]))
                                break;
                        }

                        

                        // Reached only when no newer version is found. A true return skips this
                        // save, so the warning reappears on every start until the app is updated.
                        await LocalStorage.SaveByKeyAsync("LastVersionCheckDateTime", DateTime.UtcNow);
                    }
                }
            }
            catch (Exception e)
            {                
            }

            // Every path except a newer version found in the loop ends here: skipped checks,
            // missing config and exceptions.
            return false;
        }

        internal override async Task Init()
        {
            // Covers settings that finished loading before this page model was initialised; the
            // guard in Initialize stops a second start.
            if (DeviceSettings.Instance.Instantiated && CaptureSettings.Instance.Instantiated)
                await Initialize();

            await base.Init();
        }

        private int initializeStarted;

        async Task Initialize()
        {
            // Exchange sets the flag and returns its old value in one atomic step. Only the first
            // caller proceeds, even if two events fire together, and the flag is never reset.
            if (System.Threading.Interlocked.Exchange(ref initializeStarted, 1) == 1)
                return;

            Guid deviceId;
            // A read failure is treated as an unregistered device, which leads to Splash below.
            try
            {
                deviceId = DeviceSettings.Instance.DeviceId;
            }
            catch (Exception e)
            {
                deviceId = System.Guid.Empty;
            }

            var app = ((App)Application.Current);
            var config = App.State;

            // The warning only informs. Navigation continues afterwards whatever the result.
            if(await VersionOutdated())
            {
                await DisplayLoginAlert("A new version of the app is available. Please update from the app store");
            }

            // Organisation info is fetched only for a registered device and only if none is stored
            // yet.
            if((CaptureSettings.Instance.Organisation == null) && deviceId != System.Guid.Empty)
            {
                CaptureSettings.Instance.Organisation = await new ConfigService().GetOrgInfo();
            }

            // Both pushes are marshalled to the main thread. Each takes its target page from the
            // cache.
            if (deviceId != System.Guid.Empty)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var pageModel = this.GetPageFromCache<LoginPageModel>();
                    this.PushPageAsync<LoggedOutAppModel, LoginPageModel>(pageModel, animate: true);
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var pageModel = this.GetPageFromCache<SplashPageModel>();
                    await this.PushPageAsync<LoggedOutAppModel, SplashPageModel>(pageModel, animate: true);
                });
            }
        }

        async Task DisplayLoginAlert(string message)
        {
            await DisplayAlert(Resx.AppResources.Login, message, Resx.AppResources.OkButton);
        }

    }
}
