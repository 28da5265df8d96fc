/*
 * Holds one bindable command, built once in the constructor from GetNavigationCommand with
 * DeviceRegistrationStartModel and LoggedOutAppModel as type arguments.
 */
using System;
using System.Windows.Input;
using Xamvvm;

namespace Capture.Mobile.Views.LoggedOutViews{
    public class DeviceRegistrationPrepareModel:SplashPageModelBase {
        private ICommand m_startDeviceRegistration;

        public ICommand StartDeviceRegistration {
            get {
                return this.m_startDeviceRegistration;
            }
            private set {
                // Equal values return early, so bindings are not notified again.
                if (Object.Equals(this.m_startDeviceRegistration, value))
                    return;
                this.m_startDeviceRegistration = value;
                OnPropertyChanged("StartDeviceRegistration");
            }
        }

        public DeviceRegistrationPrepareModel() : base() {
            // Goes through the private setter so the change notification fires.
            this.StartDeviceRegistration = this.GetNavigationCommand<DeviceRegistrationStartModel, LoggedOutAppModel>();
        }
    }
}
