/*
 * Backs an information screen showing organisation, portal address, device, app version and
 * logged-in user details. It also offers commands to list failed sync tasks, open a diagnostic
 * page, show an about message and deliberately crash the app. The constructor builds the four
 * commands once. Init then reads config and organisation info through ConfigService, fills the
 * display strings and calls the base Init last. Failed tasks are read from local storage
 * synchronously each time that command runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using AsNum.XFControls;
using Capture.Mobile.Exceptions;
using Capture.Mobile.Resx;
using Capture.Mobile.Services;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.Views.LoggedOutViews;
using WELVOTO.Mobile.Core.Services.Models;
using WELVOTO.Mobile.Core.Sync;
using Plugin.DeviceInfo;
using Xamarin.Forms;
using Version.Plugin;
using Xamvvm;

namespace Capture.Mobile.Views
{
    public class InfoPageModel : SplashPageModelBase
    {
        readonly ConfigService _configService;

        ICommand _viewFailedTasks;
        ICommand _viewDiagnosticScreen;
        ICommand _credits;
        ICommand _crashDeviceCommand;

        string _orgName;
        string _userDisplayName;
        string _username;
        string _memoryUsage;
        string _orgUrl;
        string _osVersion;
        string _appVersion;
        string _model;

        public InfoPageModel()
        {
            _configService = new ConfigService();

            // The list is loaded when the command runs, not during Init, so it reflects local
            // storage at the moment of the tap. GetFailedTasks blocks until storage returns.
            ViewFailedTasks = new BaseCommand(async param =>
            {
                await SafeNavigate<TaskInfoPageModel>(new TaskInfoPageModel(GetFailedTasks().ToList()));
            });

            ViewDiagnosticScreen = new BaseCommand(async param =>
            {
                await SafeNavigate<DiagnosticPageModel>(null);
            });

            Credits = new BaseCommand(async param =>
            {
              await DisplayAlert(AppResources.About,AppResources.AboutMsg, AppResources.OkButton);
            });


            // Each tap increments the counter, and with a limit of 7 the seventh tap brings up the
            // confirmation. Confirming throws. Cancelling resets the counter to zero, so another
            // seven taps are needed before the prompt appears again.
            CrashDeviceCommand = new BaseCommand(async param =>
            {
                if (++crashClickCount >= _maxCrashClickCount)
                {
                    if (await DisplayAlert(AppResources.About, "Do you want to deliberately crash this app?", AppResources.OkButton, AppResources.CancelButton))
                    {
                        throw new DeliberateCrashException("Deliberate crash invoked via Info screen");
                    }
                    crashClickCount = 0;
                }
            });
        }

        public ICommand ViewFailedTasks
        {
            get => _viewFailedTasks;
            private set
            {
	            // The setter is private and is only called from the constructor. The equality
	            // check skips the change notification when the same command instance is assigned
	            // again.
	            if (Equals(_viewFailedTasks, value))
		            return;

                _viewFailedTasks = value;
                OnPropertyChanged(nameof(ViewFailedTasks));
            }
        }

        public ICommand ViewDiagnosticScreen
        {
            get => _viewDiagnosticScreen;
            private set
            {
	            if (Equals(_viewDiagnosticScreen, value))
		            return;

	            _viewDiagnosticScreen = value;
                OnPropertyChanged(nameof(ViewDiagnosticScreen));
            }
        }

        public ICommand Credits
        {
            get => _credits;
            private set
            {
	            if (Equals(_credits, value))
		            return;

	            _credits = value;
                OnPropertyChanged(nameof(Credits));
            }
        }

        public ICommand CrashDeviceCommand
        {
            get => _crashDeviceCommand;
            private set
            {
	            if (Equals(_crashDeviceCommand, value))
		            return;

	            _crashDeviceCommand = value;
                OnPropertyChanged(nameof(CrashDeviceCommand));
            }
        }

        /// <summary>
        /// The tap threshold for the crash prompt. crashClickCount lives on the page model
        /// instance, so taps accumulate for as long as that instance exists.
        /// </summary>
        readonly int _maxCrashClickCount = 7;
        int crashClickCount = 0;

        public string OrgName
        {
            get => _orgName;
            set
            {
	            // Ordinal comparison treats null and empty as different values. Assigning null
	            // over null, or an identical string, raises no notification.
	            if (string.Equals(_orgName, value, StringComparison.Ordinal)) return;
                _orgName = value;
                OnPropertyChanged(nameof(OrgName));
            }
        }

        public string UserDisplayName
        {
            get => _userDisplayName;
            set
            {
	            if (string.Equals(_userDisplayName, value, StringComparison.Ordinal)) return;

                _userDisplayName = value;
                OnPropertyChanged(nameof(UserDisplayName));
            }
        }

        public string Username
        {
            get => _username;
            set
            {
	            if (string.Equals(_username, value, StringComparison.Ordinal)) return;

                _username = value;
                OnPropertyChanged(nameof(Username));
            }
        }

        public string MemoryUsage
        {
            get => _memoryUsage;
            private set
            {
	            if (string.Equals(_memoryUsage, value, StringComparison.Ordinal)) return;

                _memoryUsage = value;
                OnPropertyChanged(nameof(MemoryUsage));
            }
        }

        public string OrgUrl
        {
            get => _orgUrl;
            set
            {
	            if (string.Equals(_orgUrl, value, StringComparison.Ordinal)) return;

                _orgUrl = value;
                OnPropertyChanged(nameof(OrgUrl));
            }
        }
        public string OSVersion
        {
            get => _osVersion;
            set
            {
	            if (string.Equals(_osVersion, value, StringComparison.Ordinal)) return;

                _osVersion = value;
                OnPropertyChanged(nameof(OSVersion));
            }
        }

        public string AppVersion
        {
            get => _appVersion;
            set
            {
	            if (string.Equals(_appVersion, value, StringComparison.Ordinal)) return;

                _appVersion = value;
                OnPropertyChanged(nameof(AppVersion));

            }
        }

        public string Model
        {
            get => _model;
            set
            {
	            if (string.Equals(_model, value, StringComparison.Ordinal)) return;

                _model = value;
                OnPropertyChanged(nameof(Model));

            }
        }

        internal override async Task Init()
        {
            // Both results are needed. If either is null, OrgName and OrgUrl keep whatever values
            // they already had.
            var config = await _configService.GetConfig();
            var orgInfo = await _configService.GetOrgInfo();

            if (orgInfo != null && config != null)
            {
                OrgName = orgInfo.OrganisationName;
                // BaseUrl is used as a format string with the organisation's Url inserted at its
                // placeholder. For example, BaseUrl "{0}/portal" with Url "org1" gives "Capture
                // Portal: org1/portal".
                OrgUrl = $"Capture Portal: {string.Format(config.BaseUrl, orgInfo.Url)}";
            }

            OSVersion = $"{CrossDeviceInfo.Current.Platform} v{CrossDeviceInfo.Current.Version}";
            Model = $"Device: {CrossDeviceInfo.Current.Model} ({CrossDeviceInfo.Current.Idiom.ToString()})";

			AppVersion = $"App Version: {CrossVersion.Current.Version}";
			// LoggedInUser is dereferenced without a check, so Init expects a user to be logged
			// in. A null user would throw here, before base.Init runs.
			UserDisplayName = $"{CaptureSettings.Instance.LoggedInUser.FirstName} {CaptureSettings.Instance.LoggedInUser.LastName}";
            Username = $"Username: {CaptureSettings.Instance.LoggedInUser.Username}";

            // Runs only after every display value has been assigned, so the base initialisation
            // sees a populated model.
            await base.Init();
        }

        private IEnumerable<RestTaskInfo> GetFailedTasks()
        {
            var failedTasksFromLocalStorage = new List<RestTaskInfo>();

            try
            {
                // Task.Run starts the async read on a thread-pool thread, and Wait blocks the
                // caller until it finishes, so the inner awaits do not need the calling thread to
                // resume. Any failure, which Wait surfaces as an AggregateException, is swallowed
                // and the empty list is kept.
                Task.Run(async () => { failedTasksFromLocalStorage = await LocalStorage.GetObjects<RestTaskInfo>(); }).Wait();
            }
            catch (Exception)
            {
                // ignored
            }

            // A null result from storage becomes an empty list. A task is kept if either counter
            // is positive: TryCount 0 with FailedCount 2 is kept, while both at 0 is dropped.
            return (failedTasksFromLocalStorage ?? new List<RestTaskInfo>()).Where(s => s.TryCount > 0 || s.FailedCount > 0).ToList();
        }
    }
}
