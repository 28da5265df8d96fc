/*
 * Supplies the splash screen's two registration commands on top of the images and link command of
 * its base class. Both commands are assigned once in the constructor, and each leads to a
 * different page model under LoggedOutAppModel.
 */
using System;
using System.Windows.Input;
using Xamvvm;

namespace Capture.Mobile.Views.LoggedOutViews
{
    public class SplashPageModel : SplashPageModelBase
    {
        ICommand _RegisterDevice;
        public ICommand RegisterDevice
        {
            get => _RegisterDevice;
            private set
            {
                // Assigning the same command again returns early, so no change notification is
                // raised.
                if (Equals(_RegisterDevice, value))
                    return;

                _RegisterDevice = value;
                OnPropertyChanged();
            }
        }

        ICommand _RegisterOrganisation;
        public ICommand RegisterOrganisation
        {
            get => _RegisterOrganisation;
            private set
            {
                if (Equals(_RegisterOrganisation, value))
                    return;

                _RegisterOrganisation = value;
                OnPropertyChanged();
            }
        }

        public SplashPageModel()
        {
            RegisterDevice = GetNavigationCommand<DeviceRegistrationPrepareModel, LoggedOutAppModel>();
            // Unlike RegisterDevice, this command is built directly as a Xamarin.Forms Command
            // whose handler ignores its parameter p and awaits SafeNavigate to RegisterModel.
            RegisterOrganisation = new Xamarin.Forms.Command(async p => await SafeNavigate<RegisterModel, LoggedOutAppModel>());
		}
    }
}
