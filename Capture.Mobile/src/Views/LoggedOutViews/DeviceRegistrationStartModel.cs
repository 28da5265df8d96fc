/*
 * Runs the device registration page. One command sends the typed code and device name, plus a Guid
 * made once per page model, to the registration service, and the outcome decides what
 * DeviceSettings stores as the device id. A true result clears local stored data, keeps the Guid
 * and opens login. A false result stores Guid.Empty but still opens login.
 * InvalidOperationException messages choose an alert text, and any other exception shows the
 * generic failure. Busy and Idle flip around the call so the view can show progress.
 */
using System;
using System.Windows.Input;
using System.Threading.Tasks;
using Xamvvm;
using Capture.Mobile.Resx;
using Capture.Mobile.Services;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.Views.LoggedOutViews
{
    public class DeviceRegistrationStartModel : SplashPageModelBase
    {
        private ICommand _submitRegistrationCode;
        private string _registrationCode;
        private string _deviceName;
        private bool _idle = true;
        private bool _busy;

        public DeviceRegistrationStartModel()
        {
            IDeviceRegistrationService deviceRegistrationService = new DeviceRegistrationService();

            // Created once in the constructor, so every tap on this page model submits the same
            // id, and each branch below reuses it.
            var deviceId = System.Guid.NewGuid();

            SubmitRegistrationCode = new BaseCommand(
                    async (param) =>
                    {
                        // Busy and Idle are always set as an opposite pair. They are restored
                        // after the try block, whichever path it took, as long as nothing inside a
                        // catch throws.
                        Busy = true;
                        Idle = false;

                        try
                        {                            
                            if (await deviceRegistrationService.RegisterDevice(RegistrationCode, deviceId, DeviceName))
                            {
                                // The clear runs before the id is stored. If it throws, the
                                // generic catch stores Guid.Empty instead of the new id.
                                await WELVOTO.Mobile.Core.Sync.LocalStorage.ClearAllData();   
                                DeviceSettings.Instance.DeviceId = deviceId;
                            }
							else
							{
                                // A false result clears the id yet still falls through to the
                                // login navigation below, without an alert.
                                DeviceSettings.Instance.DeviceId = System.Guid.Empty;
                            }
                            await SafeNavigate<LoginPageModel, LoggedOutAppModel>();

                            Utils.SendDataToAmplitude("DeviceRegistrationStartPage_Register_Click");
                        }
                        catch (InvalidOperationException x)
                        {                            
                            // The message is matched as an exact string key. Any unmatched message
                            // lands in default, which behaves like the generic catch.
                            switch (x.Message)
                            {
                                case "DeviceRegistration.DeviceAlreadyRegistered":                                    
                                    await DisplayDeviceRegistrationAlert(AppResources.DeviceAlreadyRegisteredMsg);
                                    // The server holds this page's id (an earlier answer was lost),
                                    // so it is kept, as Register keeps its own, and login opens.
                                    DeviceSettings.Instance.DeviceId = deviceId;
                                    await SafeNavigate<LoginPageModel>();                                    
                                    break;
                                // An unknown code clears the id and does not navigate, so the user
                                // stays on this page to retype.
                                case "DeviceRegistration.UnknownRegistrationCode":
                                    DeviceSettings.Instance.DeviceId = System.Guid.Empty;
                                    await DisplayDeviceRegistrationAlert(AppResources.RegistrationCodeInvalid);
                                    break;
                                default:
                                    DeviceSettings.Instance.DeviceId = System.Guid.Empty;
									await DisplayDeviceRegistrationAlert(AppResources.DeviceRegistrationFailed);
									break;
                            }
                        }
                        catch (Exception x)
                        {
                            await DisplayDeviceRegistrationAlert(AppResources.DeviceRegistrationFailed);                            
                            DeviceSettings.Instance.DeviceId = System.Guid.Empty;
                        }

                        Idle = true;
                        Busy = false;
                    });
        }

        /// <summary>
        /// Every alert on this page shares the same title and OK button; only the body text varies.
        /// </summary>
        async Task DisplayDeviceRegistrationAlert(string message)
        {
            await DisplayAlert(AppResources.DeviceRegistration, message, AppResources.OkButton);
        }

        public ICommand SubmitRegistrationCode
        {
            get { return _submitRegistrationCode; }
            // Like the other setters, this raises OnPropertyChanged only when the value actually
            // changes.
            private set { if (Equals(_submitRegistrationCode, value)) { return; } _submitRegistrationCode = value; OnPropertyChanged("SubmitRegistrationCode"); }
        }

        public string RegistrationCode
        {
            get { return _registrationCode; }
            // The comparison is ordinal, so "abc" to "ABC" counts as a change and notifies, while
            // setting the same string again does not.
            set { if (string.Equals(_registrationCode, value, StringComparison.Ordinal)) { return; } _registrationCode = value; OnPropertyChanged("RegistrationCode"); }
        }

        public string DeviceName
        {
            get { return _deviceName; }
            set { if (string.Equals(_deviceName, value, StringComparison.Ordinal)) { return; } _deviceName = value; OnPropertyChanged("DeviceName"); }
        }

        /// <summary>
        /// Idle starts true, matching the state before any submit.
        /// </summary>
        public bool Idle { get { return _idle; } set { if (_idle == value) { return; } _idle = value; OnPropertyChanged("Idle"); } }
        public bool Busy { get { return _busy; } set { if (_busy == value) { return; } _busy = value; OnPropertyChanged("Busy"); } }
    }
}
