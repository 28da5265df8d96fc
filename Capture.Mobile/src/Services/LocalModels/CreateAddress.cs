using System;
using System.ComponentModel;
using System.Net.Http;
using System.Reactive.Linq;
using Akavache;
using Capture.Mobile.Services.LocalModels;
using Capture.Mobile.Services.LocalModels.PhotoBook;
using WELVOTO.Mobile.Models;
using WELVOTO.Mobile.Models.Constants;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Plugin.DeviceInfo;
using Version.Plugin;
using Version.Plugin.Abstractions;

namespace Capture.Mobile.Services.LocalModels {
    /// <summary>
    /// Bindable address model. Each setter raises PropertyChanged only when the stored value
    /// differs, so assigning the same text again causes no extra view refresh.
    /// </summary>
    public class CreateAddress : INotifyPropertyChanged {

        private string _FirstName;
        private string _LastName;
        private string _AddressLine1;
        private string _AddressLine2;
        private string _AddressPostalCode;
        private string _AddressCity;
        private string _AddressState;
        private string _AddressCountry;
        /// <summary>
        /// All fields start null, and no event is raised for these initial values.
        /// </summary>
        private string _AddressCountryCode;

        #region Interface Implementations

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Model Properties

        /// <summary>
        /// Gets or sets the first name.
        /// </summary>
        /// <value>The first name.</value>
        public string FirstName {
            get {
                return _FirstName;
            }
            // The ordinal comparison is case-sensitive and treats two nulls as equal. Changing
            // "smith" to "Smith" raises the event; setting null when the field is already null
            // does not.
            set {
                // Validate that it has changed
                if (!string.Equals(this._FirstName, value, StringComparison.Ordinal)) {
                    // The field is written before the event is raised, so handlers that read
                    // FirstName see the new value. If these two lines were swapped, listeners
                    // would read the old value.
                    this._FirstName = value;
                    // OnPropertyChanged only takes a PropertyChangedEventArgs, so
                    // Api.PData.FirstName must be one or convert to one. Bindings match on the
                    // name it carries.
                    OnPropertyChanged(Api.PData.FirstName);
                }
            }
        }

        /// <summary>
        /// Gets or sets the last name.
        /// </summary>
        /// <value>The last name.</value>
        public string LastName {
            get {
                return _LastName;
            }
            set {
                // Validate that it has changed
                if (!string.Equals(this._LastName, value, StringComparison.Ordinal)) {
                    this._LastName = value;
                    OnPropertyChanged(Api.PData.LastName);
                }
            }
        }

        /// <summary>
        /// Gets or sets the address line1.
        /// </summary>
        /// <value>The address line1.</value>
        public string AddressLine1 {
            get {
                return _AddressLine1;
            }
            set {
                // Validate that it has changed
                if (!string.Equals(this._AddressLine1, value, StringComparison.Ordinal)) {
                    this._AddressLine1 = value;
                    OnPropertyChanged(Api.PData.AddressLine1);
                }
            }
        }

        /// <summary>
        /// Gets or sets the address line2.
        /// </summary>
        /// <value>The address line2.</value>
        public string AddressLine2 {
            get {
                return _AddressLine2;
            }
            set {
                // Validate that it has changed
                if (!string.Equals(this._AddressLine2, value, StringComparison.Ordinal)) {
                    this._AddressLine2 = value;
                    OnPropertyChanged(Api.PData.AddressLine2);
                }
            }
        }

        /// <summary>
        /// Gets or sets the address postal code.
        /// </summary>
        /// <value>The address postal code.</value>
        public string AddressPostalCode {
            get {
                return _AddressPostalCode;
            }
            set {
                // Validate that it has changed
                if (!string.Equals(this._AddressPostalCode, value, StringComparison.Ordinal)) {
                    this._AddressPostalCode = value;
                    OnPropertyChanged(Api.PData.AddressPostalCode);
                }
            }
        }

        /// <summary>
        /// Gets or sets the address city.
        /// </summary>
        /// <value>The address city.</value>
        public string AddressCity {
            get {
                return _AddressCity;
            }
            set {
                // Validate that it has changed
                if (!string.Equals(this._AddressCity, value, StringComparison.Ordinal)) {
                    this._AddressCity = value;
                    OnPropertyChanged(Api.PData.AddressCity);
                }
            }
        }

        /// <summary>
        /// Gets or sets the address state.
        /// </summary>
        /// <value>The address state.</value>
        public string AddressState {
            get {
                return _AddressState;
            }
            set {
                // Validate that it has changed
                if (!string.Equals(this._AddressState, value, StringComparison.Ordinal)) {
                    this._AddressState = value;
                    OnPropertyChanged(Api.PData.AddressState);
                }
            }
        }

        /// <summary>
        /// Gets or sets the address country.
        /// </summary>
        /// <value>The address country.</value>
        public string AddressCountry {
            get {
                return _AddressCountry;
            }
            set {
                // Validate that it has changed
                if (!string.Equals(this._AddressCountry, value, StringComparison.Ordinal)) {
                    this._AddressCountry = value;
                    OnPropertyChanged(Api.PData.AddressCountry);
                }
            }
        }

        /// <summary>
        /// Gets or sets the address country code.
        /// </summary>
        /// <value>The address country code.</value>
        public string AddressCountryCode {
            get {
                return _AddressCountryCode;
            }
            // Values are stored exactly as given, with no trimming or case folding. "gb" and "GB"
            // count as different values, and each change raises the event.
            set {
                // Validate that it has changed
                if (!string.Equals(this._AddressCountryCode, value, StringComparison.Ordinal)) {
                    this._AddressCountryCode = value;
                    OnPropertyChanged(Api.PData.AddressCountryCode);
                }
            }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Capture.Mobile.Services.LocalModels.CreateAddress"/> class.
        /// </summary>
        public CreateAddress() {

        }

        #region Validation Methods

        /// <summary>
        /// Raises the property changed event.
        /// </summary>
        /// <param name="eventArgs">Event arguments.</param>
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs) {
            // The delegate is copied to a local first. If the last subscriber is removed on
            // another thread between the null check and the call, this cannot turn into a
            // NullReferenceException.
            var handler = PropertyChanged;
            if (handler != null) {
                // Handlers run synchronously on the thread that called the setter, before the
                // setter returns.
                handler(this, eventArgs);
            }
        }

        #endregion
    }
}
