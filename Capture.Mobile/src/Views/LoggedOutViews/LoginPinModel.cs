/*
 * View model for the PIN page: it shows an employee's details and runs one command that either
 * logs in with an existing PIN or sets a new one, depending on the employee's PINSet flag.
 * Employee must be assigned before Init runs; Init copies PINSet and reads the current
 * terms-and-conditions version from config. On a returned auth token, the command stores the
 * token, roles and user in settings and local storage, and records a per-user login time. It then
 * routes to the agreement page or the sync page. Busy is raised around both Init and the command.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Capture.Mobile.Resx;
using Capture.Mobile.Services;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.ViewModels;
using WELVOTO.Mobile.Core.State;
using Xamvvm;

namespace Capture.Mobile.Views.LoggedOutViews
{
    public class LoginPinModel : SplashPageModelBase
    {
        EmployeeSummary employee;
        public EmployeeSummary Employee
		{
            get => employee;
            set
			{
                // Each setter returns early when the value is unchanged, so bindings get no change
                // notification for a repeated assignment.
                if (Equals(employee, value))
                    return;

                employee = value;
                OnPropertyChanged();
            }
		}

        Avatar profileAvatar;
        public Avatar ProfileAvatar
        {
            get => profileAvatar;
            set
            {
                if (Equals(profileAvatar, value))
                    return;

                profileAvatar = value;
                OnPropertyChanged();
            }
        }

        string avatarBackground;
        public string AvatarBackground
        {
            get => avatarBackground;
            set
            {
                if (string.Equals(avatarBackground, value, StringComparison.InvariantCultureIgnoreCase))
                    return;

                avatarBackground = value;
                OnPropertyChanged();
            }
        }

        string initials;
        public string Initials
        {
            get => initials;
            set
            {
                if (string.Equals(initials, value, StringComparison.InvariantCultureIgnoreCase))
                    return;

                initials = value;
                OnPropertyChanged();
            }
        }

        string displayName;
        public string DisplayName
        {
            get => displayName;
            set
            {
                if (string.Equals(displayName, value, StringComparison.InvariantCultureIgnoreCase))
                    return;

                displayName = value;
                OnPropertyChanged();
            }
        }

        bool busy;
        public bool Busy
        {
            get => busy;
            private set
			{
                if (busy == value)
                    return;

                busy = value;
                OnPropertyChanged();
            }
		}

        string pinCode;
        public string PINCode
        {
            get => pinCode;
            set
			{
                // The comparison ignores case, so changing only the case of a PIN (for example
                // "ab12" to "AB12") keeps the old value and raises nothing.
                if (string.Equals(pinCode, value, StringComparison.InvariantCultureIgnoreCase))
                    return;

                pinCode = value;
                OnPropertyChanged();
            }
		}

        bool pinSet;
        public bool PINSet
        {
            get => pinSet;
            private set
            {
                if (pinSet == value)
                    return;

                // ButtonText is derived from PINSet, so its change is raised as well to refresh
                // the button label.
                pinSet = value;
                OnPropertyChanged(nameof(ButtonText));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Shows Login when a PIN already exists and ConfirmPIN when one is being set for the first
        /// time.
        /// </summary>
        public string ButtonText => PINSet ? AppResources.Login : AppResources.ConfirmPIN;

        ICommand loginUsingPINCommand;
        public ICommand LoginUsingPINCommand
        {
            get => loginUsingPINCommand;
            private set
			{
                if (Equals(loginUsingPINCommand, value))
                    return;

                loginUsingPINCommand = value;
                OnPropertyChanged();
            }
		}

        private readonly ConfigService _configService;
        /// <summary>
        /// Filled by Init; it stays null when the config, its AppSettings or the key is missing.
        /// </summary>
        private string _currentTermsAndConditionsVersion;

        public LoginPinModel()
        {
            _configService = new ConfigService();
            LoginUsingPINCommand = new BaseCommand(async param =>
            {
                // An empty PIN makes the command do nothing at all: Busy is not raised and no
                // analytics event is sent.
                if (!string.IsNullOrEmpty(PINCode))
                {
                    Busy = true;

                    IAccountService accountService = new AccountService();
                    UserLoginViewModel response;

                    // Branches on Employee.PINSet rather than the PINSet property, and needs
                    // Employee to be non-null at this point.
                    if (Employee.PINSet)
                    {
                        response = await accountService.LoginWithPin(PINCode, Employee.UserId.ToString());
                    }
                    else
                    {
                        response = await accountService.SetPin(PINCode, Employee.UserId.ToString());
                    }

                    // Success is judged only by a non-empty auth token; roles, user and local
                    // storage are written only in this case.
                    if (!string.IsNullOrEmpty(response?.AuthToken))
                    {
                        DeviceSettings.Instance.AuthToken = response.AuthToken;
                        CaptureSettings.Instance.Roles = response.Roles;
                        // A null Roles from the response becomes an empty list, so later code
                        // reading Employee.Roles gets a list.
                        Employee.Roles = response.Roles?.ToList() ?? new System.Collections.Generic.List<OrganisationRole>();
                        CaptureSettings.Instance.LoggedInUser = Employee;
                        // Maps user id to last UTC login time; it is created when absent, and a
                        // repeat login by the same user overwrites that user's single entry.
                        var deviceLoggedInUserDetails = await WELVOTO.Mobile.Core.Sync.LocalStorage.GetSingleValueByKeyAsync<System.Collections.Generic.Dictionary<Guid, DateTime>>("LoggedUserDetails");
                        if (deviceLoggedInUserDetails == null)
                        {
                            deviceLoggedInUserDetails = new System.Collections.Generic.Dictionary<Guid, DateTime>();
                        }
                        deviceLoggedInUserDetails[Employee.UserId] = DateTime.UtcNow;
                        await WELVOTO.Mobile.Core.Sync.LocalStorage.SaveByKeyAsync<System.Collections.Generic.IEnumerable<Capture.Mobile.Shared.Enums.OrganisationRole>>("Roles", response.Roles);
                        await WELVOTO.Mobile.Core.Sync.LocalStorage.SaveByKeyAsync<Capture.Mobile.Shared.ReadModels.EmployeeSummary>("LoggedInUser", Employee);
                        await WELVOTO.Mobile.Core.Sync.LocalStorage.SaveByKeyAsync<System.Collections.Generic.Dictionary<Guid, DateTime>>("LoggedUserDetails", deviceLoggedInUserDetails);

                        // Roles is only replaced by an empty list on Employee, so a null
                        // response.Roles is treated here as holding no editor role.
                        if (response.Roles?.Contains(OrganisationRole.PhotoBookCloudEditor) == true)
                        {
                            // The agreement page is shown when nothing was accepted or the
                            // accepted version differs from the config's; for example, accepted
                            // "2" against current "3" goes there. If Init found no current
                            // version, any non-empty accepted version also differs.
                            if (string.IsNullOrEmpty(Employee.AcceptedTermsAndConditionsVersion) || Employee.AcceptedTermsAndConditionsVersion != _currentTermsAndConditionsVersion)
                            {
                                await SafeNavigate<GDPRAgrrementPageModel>
                                    (new GDPRAgrrementPageModel(Employee.Id));
                            }
                            else
                            {
                                await SafeNavigate<SyncDataModel>();
                            }
                        }
                        else
                        {
                            await SafeNavigate<SyncDataModel>();
                        }
                    }
                    else
                    {
                        // A null response shows no alert; a response without a token shows its
                        // ErrorMessage.
                        if (response != null)
                        {
                            await DisplayAlertRequest(response.ErrorMessage);
                        }
                    }

                    // Photo book sync runs after both success and failure, but only when a Forms
                    // application exists, and before Busy is cleared.
                    if (Xamarin.Forms.Application.Current != null)
                        await App.State.PhotoBooks.SynchroniseAll();

                    Busy = false;

                    Utils.SendDataToAmplitude("LoginPinPage_LoginUsingPIN_Click");
                }
            });
        }

        internal override async Task Init()
        {
            // If Employee is null, PINSet stays false, so the button keeps the ConfirmPIN text.
            Busy = true;

            if (Employee != null)
            {
                PINSet = Employee.PINSet;

                var config = await _configService.GetConfig();
                // The key comes from the typed config; a missing key leaves the version null.
                config?.AppSettings?.TryGetValue(TypedAppConfig.Current.TermsAndConditionsVersion, out _currentTermsAndConditionsVersion);
            }

            Busy = false;
        }

        /// <summary>
        /// Failure messages from the command are shown under the Login title with a single OK
        /// button.
        /// </summary>
        private async Task DisplayAlertRequest(string message)
        {
            await DisplayAlert(AppResources.Login, message, AppResources.OkButton);
        }
    }
}
