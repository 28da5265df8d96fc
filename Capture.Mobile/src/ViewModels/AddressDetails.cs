/*
 * Bindable form state for a person's name and postal address, held as plain strings with no
 * validation or formatting. Each setter compares the incoming text with the stored text. Only when
 * they differ does it store the text and raise PropertyChanged naming that single property, so
 * two-way bindings on entry fields can write back without looping notifications.
 */
using System.ComponentModel;

namespace Capture.Mobile.ViewModels
{
    public class AddressDetails : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string firstName;
        public string FirstName
        {
            get => firstName;
            set
            {
                // Ordinal, case-sensitive comparison: changing "smith" to "Smith" raises a
                // notification, null to null does not, and null and an empty string count as
                // different values.
                if (string.Equals(firstName, value))
                {
                    return;
                }
                firstName = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(FirstName)));
            }
        }

        private string lastName;
        public string LastName
        {
            get => lastName;
            set
            {
                if (string.Equals(lastName, value))
                {
                    return;
                }
                lastName = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LastName)));
            }
        }

        private string addressLine1;
        public string AddressLine1
        {
            get => addressLine1;
            set
            {
                if (string.Equals(addressLine1, value))
                {
                    return;
                }
                addressLine1 = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AddressLine1)));
            }
        }

        private string addressLine2;
        public string AddressLine2
        {
            get => addressLine2;
            set
            {
                if (string.Equals(addressLine2, value))
                {
                    return;
                }
                addressLine2 = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AddressLine2)));
            }
        }

        private string addressPostalCode;
        public string AddressPostalCode
        {
            get => addressPostalCode;
            set
            {
                if (string.Equals(addressPostalCode, value))
                {
                    return;
                }
                // Stored exactly as entered, with no trimming or upper-casing, so "SW1 1AA" and
                // "sw11aa" are different values and each notifies.
                addressPostalCode = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AddressPostalCode)));
            }
        }

        private string addressCity;
        public string AddressCity
        {
            get => addressCity;
            set
            {
                if (string.Equals(addressCity, value))
                {
                    return;
                }
                addressCity = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AddressCity)));
            }
        }

        private string addressState;
        public string AddressState
        {
            get => addressState;
            set
            {
                if (string.Equals(addressState, value))
                {
                    return;
                }
                addressState = value;
                // No field here is required; unset fields stay null until assigned.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AddressState)));
            }
        }

        private string addressCountry;
        public string AddressCountry
        {
            get => addressCountry;
            set
            {
                if (string.Equals(addressCountry, value))
                {
                    return;
                }
                addressCountry = value;
                // Country and country code are stored independently; setting one never changes or
                // notifies the other.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AddressCountry)));
            }
        }

        private string addressCountryCode;
        public string AddressCountryCode
        {
            get => addressCountryCode;
            set
            {
                if (string.Equals(addressCountryCode, value))
                {
                    return;
                }
                addressCountryCode = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AddressCountryCode)));
            }
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // Handlers run synchronously on the setter's thread before the setter returns.
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
