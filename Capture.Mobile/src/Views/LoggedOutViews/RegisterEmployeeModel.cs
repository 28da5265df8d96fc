/*
 * A view model for registering a new employee from the logged-out screens. Init builds the
 * Register command, which dispatches a CreateEmployee command to the app-wide employee store on a
 * background task. The email is used as both email and username, and the employee is created
 * enabled, with no salutation and only the ClockOnOff role. On success the page is popped, the
 * fields are cleared and an analytics event is sent. An InvalidOperationException is turned, by
 * its message, into localized text raised through DisplayAlertRequest. Register stays null until
 * Init has run.
 */
using WELVOTO.Mobile.Core;

using System;
using System.Threading.Tasks;
using System.Windows.Input;

using Capture.Mobile.Resx;
using Capture.Mobile.State.Employees;
using Capture.Mobile.State.Employees.Commands;
using Capture.Mobile.Shared.Enums;

using Xamarin.Essentials;
using Xamvvm;
using Capture.Mobile.ViewModels;
using Plugin.DeviceInfo;
using WELVOTO.Mobile.Models;
using SalutationType = Capture.Mobile.Shared.Enums.SalutationType;

namespace Capture.Mobile.Views.LoggedOutViews
{
    public class RegisterEmployeeModel : SplashPageModelBase
    {
        #region Members

        /// <summary>
        /// Taken from App.State in the constructor; every registration is dispatched to this store.
        /// </summary>
        private readonly EmployeeStore _employeeStore;

        private ICommand _register;

        private string _forename;

        private string _surname;

        private string _email;

        #endregion

        /// <summary>
        /// Raised only from the Register command's error handling, with the message text to display
        /// as the argument.
        /// </summary>
        public event EventHandler<string> DisplayAlertRequest;

        #region Properties

        public ICommand Register
        {
            get => _register;
            private set
            {
                // Assigning the same command instance again returns early without raising a change
                // notification.
                if(Equals(_register, value)) return;

                _register = value;

                OnPropertyChanged(nameof(Register));
            }
        }

        public string Forename
        {
            get => _forename;
            set
            {
                // The comparison ignores case, so changing only the letter case (for example
                // "anna" to "Anna") returns early, keeping the old casing and raising no
                // notification.
                if(String.Equals(_forename, value, StringComparison.OrdinalIgnoreCase)) return;

                _forename = value;

                OnPropertyChanged(nameof(Forename));
            }
        }

        public string Surname
        {
            get => _surname;
            set
            {
                // The same case-insensitive rule as Forename applies.
                if(String.Equals(_surname, value, StringComparison.OrdinalIgnoreCase)) return;

                _surname = value;

                OnPropertyChanged(nameof(Surname));
            }
        }

        public string Email
        {
            get => _email;
            set
            {
                // The same case-insensitive rule applies, so an email differing only in case is
                // not stored.
                if(String.Equals(_email, value, StringComparison.OrdinalIgnoreCase)) return;

                _email = value;

                OnPropertyChanged(nameof(Email));
            }
        }
        #endregion

        public RegisterEmployeeModel():base()
        {
            _employeeStore = App.State.Employees;
        }

        internal override async Task Init()
        {
            #region Commands
            Register = new BaseCommand(async x =>
            {                
                try
                {
                    // Awaiting the Task.Run with an async lambda brings any exception from
                    // Dispatch back into this try block.
                    await Task.Run(async () =>
                    {
                        await _employeeStore.Dispatch
                        (
                            new CreateEmployee
                            (
                                forename: Forename, surname: Surname,
                                email: Email, username: Email,
                                isEnabled: true, salutation: SalutationType.None,
                                roles: new[] { OrganisationRole.ClockOnOff }
                            )
                        ); 
                    });

                    // The fields are reset only after the page is popped. Setting a non-empty
                    // value to "" counts as a change and raises a notification.
                    await this.PopPageAsync();

                    Forename = "";

                    Surname = "";

                    Email = "";

                    Utils.SendDataToAmplitude("RegisterEmployeePage_Register_Click");
                }
                catch (InvalidOperationException exc)
                {
                    // Messages are matched exactly. Any other message goes to the default branch,
                    // which appends the raw message to the UnknownError text. Exception types
                    // other than InvalidOperationException are not caught here.
                    switch (exc.Message)
                    {
                        case "User.EmailIsBlank":
                            DisplayAlertRequest.Invoke(this, AppResources.AskForEmail);
                            break;
                        case "User.EmailIsInvalid":
                            DisplayAlertRequest.Invoke(this, AppResources.InvalidEmailMsg);
                            break;
                        case "User.ForenameIsBlank":
                            DisplayAlertRequest.Invoke(this, AppResources.AskForForename);
                            break;
                        case "User.ForenameIsTooLong":
                            DisplayAlertRequest.Invoke(this, AppResources.SurnameTooLongMsg);
                            break;
                        case "User.SurnameIsBlank":
                            DisplayAlertRequest.Invoke(this, AppResources.AskForSurname);
                            break;
                        case "User.SurnameIsTooLong":
                            DisplayAlertRequest.Invoke(this, AppResources.SurnameTooLongMsg);
                            break;
                        default:
                            DisplayAlertRequest.Invoke(this, AppResources.UnknownError + exc.Message);
                            break;
                    }

                }
            });

            #endregion

            // The base initialisation runs only after the Register command exists.
            await base.Init();
        }
    }
}
