/*
 * Sets up the Xamarin.Forms application: the constructor prepares local storage, registers page
 * and view-model pairs with the Xamvvm factory, shows the logged-out navigation page and
 * optionally starts OneSignal push. OnStart starts App Center where the platform allows. It then
 * calls EnsureInitialised, which builds the shared static State from the stores and cached users,
 * creates the SyncService and loads config; OnResume repeats that step. OnStart also decides
 * whether a SignalR ChangeListener connects and schedules a 60-second timer that checks the user's
 * authorisation and, on iOS, flushes queued REST tasks. Crash reports wait for the user's answer
 * from an action sheet.
 */
using AsNum.XFControls;
using WELVOTO.Mobile.Core;
using WELVOTO.Mobile.Core.State;
using WELVOTO.Mobile.Core.Sync;
using WELVOTO.Mobile.Core.Utils;
using Capture.Mobile.Services;
using Capture.Mobile.Shared;
using Capture.Mobile.Shared.ReadModels;
using Xamvvm;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Com.OneSignal;
using Com.OneSignal.Abstractions;
using Plugin.Connectivity;
using WELVOTO.Mobile.Core.Services;
using Capture.Mobile.Views.LoggedOutViews;
using Capture.Mobile.ViewModels.LoggedOutViewModels;
using Capture.Mobile.ViewModels;
using UserSummary = Capture.Mobile.Shared.ReadModels.UserSummary;
using DeviceInfo = Xamarin.Essentials.DeviceInfo;

namespace Capture.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        readonly XamvvmFormsFactory _pageFactory;

        private readonly IConfigService _configService;
        private readonly IPostService _postService;

        /// <summary>
        /// Shared store state built by PreInitialise; being static, it outlives the App instance,
        /// and EnsureInitialised rebuilds it only while it is null.
        /// </summary>
        public static Common.ApplicationState State { get; private set; }

        SyncService _appSyncService = null;
        /// <summary>
        /// Raises a change notification so bindings see each new SyncService that EnsureInitialised
        /// assigns.
        /// </summary>
        public SyncService AppSyncService
        {
            get => _appSyncService;
            private set
            {
                // Assigning the same instance again is ignored, so no notification is raised.
                if (Equals(_appSyncService, value))
                {
                    return;
                }

                _appSyncService = value;
                OnPropertyChanged();
            }
        }

        ChangeListener _signalrListener = null;
        public ChangeListener SignalrListener
        {
            get => _signalrListener;
            private set
            {
                if (Equals(_signalrListener, value))
                {
                    return;
                }

                _signalrListener = value;
                OnPropertyChanged();
            }
        }

        public App()
        {
            // Runs before anything else, because OnStart, PreInitialise and the organisation
            // lookup all read from LocalStorage.
            LocalStorage.Init();

            InitializeComponent();

            _configService = new ConfigService();
            _postService = new PostService();

            _pageFactory = new XamvvmFormsFactory(this, XamvvmFormsFactory.DefaultRegisteringProperties);

            // LoadApp is the page for the logged-out app model; the navigation page registered
            // next uses the cached instance of it as its root.
            _pageFactory.RegisterPage<LoggedOutAppModel>(() => new LoggedOutAppModel(),
                () => new LoadApp());

            _pageFactory.RegisterNavigationPage<LoggedOutNavigationModel>(
                () => this.GetPageFromCache<LoggedOutAppModel>());

            _pageFactory.RegisterNavigationPage<Capture.Mobile.ViewModels.LoggedOutViewModels.NavigationModel, TimelineViewModel>(true);

            _pageFactory.RegisterNavigationPage<MessagingNavigationModel, MessagingViewModel>(true);

            // The logged-in shell is a master-detail page with CaptureMasterViewMasterViewModel as
            // master and NavigationModel as detail; messaging registers a matching pair.
            _pageFactory.RegisterMasterDetail<LoggedInAppModel, CaptureMasterViewMasterViewModel, NavigationModel>(true, true);

            _pageFactory.RegisterMasterDetail<MessagingAppModel, MessagingMasterMasterViewModel, MessagingNavigationModel>(true, true);

            // Must be set before the first GetPageFromCache call below, which resolves pages
            // through the current factory.
            XamvvmCore.SetCurrentFactory(_pageFactory);

            // Starts on the logged-out navigation page; the OnStart timer switches back to it when
            // authorisation is denied.
            MainPage = this.GetPageFromCache<LoggedOutNavigationModel>() as global::Xamarin.Forms.NavigationPage;

            // Push setup runs only when ONESIGNAL_ENABLED exists and equals "True" ignoring case,
            // so "true" passes but "yes" does not.
            if (TypedAppConfig.Current.ONESIGNAL_ENABLED != null)
            {
                if (TypedAppConfig.Current.ONESIGNAL_ENABLED.Equals(true.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    OneSignal.Current.SetLogLevel(Com.OneSignal.Abstractions.LOG_LEVEL.VERBOSE, Com.OneSignal.Abstractions.LOG_LEVEL.NONE);

                    // On platforms other than Android and iOS appId stays empty, and the empty
                    // check below skips OneSignal entirely.
                    string appId = string.Empty;
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        appId = TypedAppConfig.Current.ONESIGNAL_ANDROID_APP_ID;
                    }
                    else if (Device.RuntimePlatform == Device.iOS)
                    {
                        appId = TypedAppConfig.Current.ONESIGNAL_IOS_APP_ID;
                    }

                    if (!string.IsNullOrEmpty(appId))
                    {
                        // Initialization
                        OneSignal.Current.StartInit(appId)
                            .Settings(new System.Collections.Generic.Dictionary<string, bool>() {
                            { IOSSettings.kOSSettingsKeyAutoPrompt, false },
                            { IOSSettings.kOSSettingsKeyInAppLaunchURL, false }
            })
                            // Will display the notification in notification shade when a notification is received while your app is in focus.
                            .InFocusDisplaying(Com.OneSignal.Abstractions.OSInFocusDisplayOption.Notification)
                            .EndInit();
                        OneSignal.Current.RegisterForPushNotifications();
                    }
                }
            }
        }

        protected override async void OnStart()
        {
            // App Center runs everywhere except Android below major version 5; on Android 4.4, for
            // example, analytics, crash reporting and the organisation user id are all skipped.
            if (DeviceInfo.Platform != DevicePlatform.Android || DeviceInfo.Version.Major >= 5)
            {
                // Set before AppCenter.Start so any pending crash report waits for the user's
                // choice.
                Crashes.ShouldAwaitUserConfirmation = SendCrashReportConfirmationHandler;
                AppCenter.Start($"android={TypedAppConfig.Current.APP_CENTER_ANDROID_APP_ID};" +
                    $"ios={TypedAppConfig.Current.APP_CENTER_IOS_APP_ID}",
                    typeof(Analytics), typeof(Crashes));

                await SetAppCenterOrganisationName();
            }

            // Awaited before the feature flags below, because the ChangeListener is built from
            // AppSyncService, which EnsureInitialised creates.
            await EnsureInitialised();

            // With no stored ExperimentalFeatures value, the feature is switched on but the
            // listener is not connected; the listener connects only when a value exists and the
            // device setting is not false.
            bool? enabled = await LocalStorage.GetSingleValueByKeyAsync<bool?>("ExperimentalFeatures");
            if (!enabled.HasValue)
            {
                DeviceSettings.Instance.EnableExperimentalFeatures = true;
            }
            else
            {
                if (DeviceSettings.Instance.EnableExperimentalFeatures != false)
                {
                    SignalrListener = new ChangeListener(AppSyncService, TypedAppConfig.Current.SyncUrl);
                    SignalrListener.Connect();
                }
            }

            // Diagnostic features default to off only when nothing is stored; otherwise the
            // current setting stays as it is.
            bool? diagnosticFeaturesEnabled = await LocalStorage.GetSingleValueByKeyAsync<bool?>("DiagnosticFeatures");
            if (!diagnosticFeaturesEnabled.HasValue)
            {
                DeviceSettings.Instance.EnableDiagnosticFeatures = false;
            }

            // The session id is the current Unix timestamp; OnSleep sets it to -1 and OnResume
            // sets a fresh one.
            DeviceSettings.Instance.AmplitudeSessionId = DateUtils.DateTimeToUnixTimestamp(DateTime.UtcNow);

            // Schedule a background process that checks for unsent data
            Device.StartTimer(TimeSpan.FromSeconds(60), () =>
            {
                // A tick does work only while a user id is set and the device is connected;
                // returning true below keeps the timer repeating.
                if (DeviceSettings.Instance != null && DeviceSettings.Instance.UserId != Guid.Empty && CrossConnectivity.Current.IsConnected)
                {
                    // The network calls run on a background task so the timer callback returns at
                    // once.
                    Task.Run(async () =>
                    {
                        try
                        {
                            // The summary request serves as an authorisation check; its result is
                            // discarded. Exceptions of other types are not caught here and end the
                            // task before the iOS step.
                            await new UserService().GetUserSummary(DeviceSettings.Instance.UserId);
                        }
                        catch (InvalidOperationException exc)
                        {
                            // A message containing both "Authorization" and "denied" logs the user
                            // out: UserId is cleared, which also stops later ticks, and the page
                            // switch is sent to the main thread.
                            if (exc.Message.Contains("Authorization") && exc.Message.Contains("denied"))
                            {
                                DeviceSettings.Instance.UserId = Guid.Empty;
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    MainPage = this.GetPageFromCache<LoggedOutNavigationModel>() as global::Xamarin.Forms.NavigationPage;
                                });
                            }
                        }

                        try
                        {
                            // On iOS only, queued REST tasks are processed before local post files
                            // are cleared; a failure in either is ignored.
                            if (Plugin.DeviceInfo.CrossDeviceInfo.Current.Platform == Plugin.DeviceInfo.Abstractions.Platform.iOS)
                            {
                                await RestTaskProcessor.Instance.Process();
                                await _postService.ClearLocalFiles();
                            }
                        }
                        catch (Exception)
                        {

                        }
                    });
                }

                return true;
            });
            try
            {
                // Local post files are also cleared once at start-up on every platform, and
                // failures are ignored.
                await _postService.ClearLocalFiles();
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// Awaits each store's Instance in turn and wraps them in a new ApplicationState, then
        /// seeds it with the locally cached user summaries; a null list leaves users unset.
        /// </summary>
        async Task PreInitialise()
        {
            Capture.Mobile.State.Employees.EmployeeStore employees = await Capture.Mobile.State.Employees.EmployeeStore.Instance;
            Capture.Mobile.State.Posts.PostDetailStore posts = await Capture.Mobile.State.Posts.PostDetailStore.Instance;
            Capture.Mobile.State.Organisations.OrganisationStore organisations = await Capture.Mobile.State.Organisations.OrganisationStore.Instance;
            Capture.Mobile.State.Notifications.NotificationStore notifications = await Capture.Mobile.State.Notifications.NotificationStore.Instance;
            Capture.Mobile.State.Messages.MessageDetailStore messages = await Capture.Mobile.State.Messages.MessageDetailStore.Instance;
            Capture.Mobile.State.PhotoBooks.PhotoBookStore photoBookStore = await Capture.Mobile.State.PhotoBooks.PhotoBookStore.Instance;
            State = new Common.ApplicationState(employees, posts, organisations, notifications, messages, photoBookStore);

            List<UserSummary> localUsers = await LocalStorage.GetObjects<UserSummary>();
            if (localUsers != null)
            {
                State.Set(localUsers);
            }
        }

        /// <summary>
        /// Builds State only when it is absent, but always replaces AppSyncService with a new
        /// SyncService over the current State.
        /// </summary>
        async Task EnsureInitialised()
        {
            if (State == null)
            {
                await PreInitialise();
            }

            AppSyncService = new SyncService(State);

            // Device settings are filled from the app config only until Instantiated reports they
            // are set.
            if (!DeviceSettings.Instance.Instantiated)
            {
                await DeviceSettings.Instance.SetValues(TypedAppConfig.Current.BaseApiUrl, TypedAppConfig.Current.AppId, false);
            }

            // Config is fetched only while State has none; a null result leaves it null, so the
            // next start or resume tries again.
            if (State.ActorSystemConfig == null)
            {
                Config config = await _configService.GetConfig();
                if (config != null)
                {
                    State.ActorSystemConfig = config;
                }
            }

            if (!CaptureSettings.Instance.Instantiated)
            {
                CaptureSettings.Instance.SetValues();
            }
        }

        protected override void OnSleep()
        {
            // -1 marks that no analytics session is active while the app is in the background.
            DeviceSettings.Instance.AmplitudeSessionId = -1;
        }

        protected override async void OnResume()
        {
            await EnsureInitialised();

            DeviceSettings.Instance.AmplitudeSessionId = DateUtils.DateTimeToUnixTimestamp(DateTime.UtcNow);
        }

        public static async Task SetAppCenterOrganisationName()
        {
            try
            {
                // A missing record gives a null organisation name, which is passed to SetUserId;
                // any exception is swallowed so start-up continues.
                OrganisationDetails orgInfo = await LocalStorage.GetSingleValueByKeyAsync<OrganisationDetails>("OrgInfo");
                string organisationName = orgInfo?.OrganisationName;

                AppCenter.SetUserId(organisationName);
            }
            catch (Exception)
            {

            }
        }

        //user confirmation method 
        bool SendCrashReportConfirmationHandler()
        {
            // Returning true tells App Center to hold the crash reports until
            // NotifyUserConfirmation is called from the action sheet on the main thread.
            if (DeviceInfo.Platform != DevicePlatform.Android || DeviceInfo.Version.Major >= 5)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                string action = await Application.Current.MainPage.DisplayActionSheet("Crash detected. Send anonymous crash report?", null, null, "Send", "Always Send", "Don't Send");

                    UserConfirmation userConfirmation;
                    // Any answer other than the two send options, including dismissing the sheet,
                    // counts as DontSend.
                    if (action == "Send")
                    {
                        userConfirmation = UserConfirmation.Send;
                    }
                    else if (action == "Always Send")
                    {
                        userConfirmation = UserConfirmation.AlwaysSend;
                    }
                    else
                    {
                        userConfirmation = UserConfirmation.DontSend;
                    }

                //Notify SDK of user confirmation
                Crashes.NotifyUserConfirmation(userConfirmation);
                });
            }

            return true;
        }
    }
}
