using System;
using System.ComponentModel;
using System.Net.Http;
using System.Reactive.Linq;
using Akavache;
using WELVOTO.Mobile.Models;
using Capture.Mobile.Services.LocalModels;
using Capture.Mobile.Services.LocalModels.PhotoBook;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Plugin.DeviceInfo;

using WELVOTO.Mobile.Models.Constants;

namespace Capture.Mobile.Services.LocalModels {
	/// <summary>
	/// Sign-up form model. Every setter raises PropertyChanged only when the new value differs from
	/// the stored one.
	/// </summary>
	public class RegisterOrganisation : INotifyPropertyChanged {
		private Guid _DeviceId;
		private string _FirstName;
		private string _LastName;
		private int _Position;
		private string _OrganisationName;
		private string _Email;
		private string _Url;
		private string _Telephone;
		private string _PostCode;
		private string _Reference;
		/// <summary>
		/// String and string are the same type, so ReferralCode behaves like the other string
		/// properties.
		/// </summary>
		private String _ReferralCode;
		private string _Password;
		private Shared.ReadModels.DeviceInfo _DeviceInfo;
		private Market _Market;
		private string _AppId;
		/// <summary>
		/// Source starts as "PractitionerApp" rather than null, so an instance whose Source is
		/// never set still carries it. Assigning that same string again raises no event.
		/// </summary>
		private string _Source = "PractitionerApp";
		private string _CountryCode;
		private string _Mobile;
		private string _SubscriptionReference;
		/// <summary>
		/// Int32 is int. Position and MemberCount start at 0, and only a different number raises
		/// the event.
		/// </summary>
		private Int32 _MemberCount;
		private string _CardToken;
		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		#region Interface Implementations
		/// <summary>
		/// Gets or sets the device identifier.
		/// </summary>
		/// <value>The device identifier.</value>
		public Guid DeviceId {
			get {
				return _DeviceId;
			}
			// Guid comparison is by value, so assigning an equal Guid created elsewhere raises
			// nothing.
			set {
				// Validate that it has changed
				if (this._DeviceId != value) {
					this._DeviceId = value;
					OnPropertyChanged(Api.PData.DeviceId);
				}
			}
		}

		/// <summary>
		/// Gets or sets the first name.
		/// </summary>
		/// <value>The first name.</value>
		public string FirstName {
			get {
				return _FirstName;
			}
			set {
				// Validate that it has changed
				if (!string.Equals(this._FirstName, value, StringComparison.Ordinal)) {
					// The field is assigned before the event, so handlers reading FirstName
					// already get the new value.
					this._FirstName = value;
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
		/// Gets or sets the position.
		/// </summary>
		/// <value>The position.</value>
		public int Position {
			get {
				return _Position;
			}
			set {
				// Validate that it has changed
				if (this._Position != value) {
					this._Position = value;
					OnPropertyChanged(Api.PData.Position);
				}
			}
		}

		/// <summary>
		/// Gets or sets the name of the organisation.
		/// </summary>
		/// <value>The name of the organisation.</value>
		public string OrganisationName {
			get {
				return _OrganisationName;
			}
			set {
				// Validate that it has changed
				if (!string.Equals(this._OrganisationName, value, StringComparison.Ordinal)) {
					this._OrganisationName = value;
					OnPropertyChanged(Api.PData.OrganisationName);
				}
			}
		}

		/// <summary>
		/// Gets or sets the email.
		/// </summary>
		/// <value>The email.</value>
		public string Email {
			get {
				return _Email;
			}
			set {
				// Validate that it has changed
				if (!string.Equals(this._Email, value, StringComparison.Ordinal)) {
					this._Email = value;
					OnPropertyChanged(Api.PData.Email);
				}
			}
		}

		/// <summary>
		/// Gets or sets the URL.
		/// </summary>
		/// <value>The URL.</value>
		public string Url {
			get {
				return _Url;
			}
			set {
				// Validate that it has changed
				if (!string.Equals(this._Url, value, StringComparison.Ordinal)) {
					this._Url = value;
					OnPropertyChanged(Api.PData.Url);
				}
			}
		}

		/// <summary>
		/// Gets or sets the telephone.
		/// </summary>
		/// <value>The telephone.</value>
		public string Telephone {
			get {
				return _Telephone;
			}
			set {
				// Validate that it has changed
				if (!string.Equals(this._Telephone, value, StringComparison.Ordinal)) {
					this._Telephone = value;
					OnPropertyChanged(Api.PData.Telephone);
				}
			}
		}

		/// <summary>
		/// Gets or sets the post code.
		/// </summary>
		/// <value>The post code.</value>
		public string PostCode {
			get {
				return _PostCode;
			}
			set {
				// Validate that it has changed
				if (!string.Equals(this._PostCode, value, StringComparison.Ordinal)) {
					this._PostCode = value;
					OnPropertyChanged(Api.PData.PostCode);
				}
			}
		}

		/// <summary>
		/// Gets or sets the reference.
		/// </summary>
		/// <value>The Reference.</value>
		public string Reference {
			get {
				return _Reference;
			}
			set {
				// Validate that it has changed
				if (!string.Equals(this._Reference, value, StringComparison.Ordinal)) {
					this._Reference = value;
					OnPropertyChanged(Api.PData.Reference);
				}
			}
		}

		/// <summary>
		/// Gets or sets the referral code.
		/// </summary>
		/// <value>The referral code.</value>
		public string ReferralCode {
			get {
				return _ReferralCode;
			}
			set {
				// Validate that it has changed
				if (!string.Equals(this._ReferralCode, value, StringComparison.Ordinal)) {
					this._ReferralCode = value;
					OnPropertyChanged(Api.PData.ReferralCode);
				}
			}
		}

		/// <summary>
		/// Gets or sets the password.
		/// </summary>
		/// <value>The password.</value>
		public string Password {
			get {
				return _Password;
			}
			set {
				// Validate that it has changed
				if (!string.Equals(this._Password, value, StringComparison.Ordinal)) {
					this._Password = value;
					OnPropertyChanged(Api.PData.Password);
				}
			}
		}

		/// <summary>
		/// Gets or sets the device information.
		/// </summary>
		/// <value>The device information.</value>
		public Shared.ReadModels.DeviceInfo DeviceInfo {
			get {
				return _DeviceInfo;
			}
			// DeviceInfo overrides no Equals, so this compares references. A new instance with
			// identical fields raises the event; changing properties on the current instance does
			// not, and DeviceInfo raises no events of its own.
			set {
				// Validate its changed
				if (!object.Equals(this._DeviceInfo, value)) {
					this._DeviceInfo = value;
					OnPropertyChanged(Api.PData.DeviceInfo);
				}
			}
		}

		public Market Market {
			get {
				return _Market;
			}
			// The != operator of Market decides what counts as a change here.
			set {
				// Validate that its changed
				if (this._Market != value) {
					this._Market = value;
					OnPropertyChanged(Api.PData.Market);
				}
			}
		}

		public string AppId {
			get {
				return _AppId;
			}
			set {
				// Validate that it has changed
				if (!string.Equals(this._AppId, value, StringComparison.Ordinal)) {
					this._AppId = value;
					OnPropertyChanged(Api.PData.AppId);
				}
			}
		}

		public string Source {
			get {
				return _Source;
			}
			set {
				// Validate that it has changed
				if (!string.Equals(this._Source, value, StringComparison.Ordinal)) {
					this._Source = value;
					OnPropertyChanged(Api.PData.Source);
				}
			}
		}
        /// <summary>
        /// CountryCode, Mobile, SubscriptionReference and CardToken follow the same ordinal,
        /// null-equal comparison as the fields above.
        /// </summary>
        public string CountryCode {
            get {
                return _CountryCode;
            }
            set {
                // Validate that it has changed
                if (!string.Equals(this._CountryCode, value, StringComparison.Ordinal)) {
                    this._CountryCode = value;
                    OnPropertyChanged(Api.PData.CountryCode);
                }
            }
        }
        public string Mobile {
            get {
                return _Mobile;
            }
            set {
                // Validate that it has changed
                if (!string.Equals(this._Mobile, value, StringComparison.Ordinal)) {
                    this._Mobile = value;
                    OnPropertyChanged(Api.PData.Mobile);
                }
            }
        }
        public string SubscriptionReference {
            get {
                return _SubscriptionReference;
            }
            set {
                // Validate that it has changed
                if (!string.Equals(this._SubscriptionReference, value, StringComparison.Ordinal)) {
                    this._SubscriptionReference = value;
                    OnPropertyChanged(Api.PData.SubscriptionReference);
                }
            }
        }
        public Int32 MemberCount {
            get {
                return _MemberCount;
            }
            set {
                // Validate that it has changed
                if (this._MemberCount != value) {
                    this._MemberCount = value;
                    OnPropertyChanged(Api.PData.MemberCount);
                }
            }
        }

        public string CardToken
        {
            get
            {
                return _CardToken;
            }
            set
            {
                // Validate that it has changed
                if (!string.Equals(this._CardToken, value, StringComparison.Ordinal))
                {
                    this._CardToken = value;
                    OnPropertyChanged(Api.PData.CardToken);
                }
            }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Capture.Mobile.Services.LocalModels.RegisterOrganisation"/> class.
        /// </summary>
        public RegisterOrganisation() {

		}


		#region Validation Methods

		/// <summary>
		/// Raises the property changed event.
		/// </summary>
		/// <param name="eventArgs">Event arguments.</param>
		protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs) {
			// The handler is copied to a local so a concurrent unsubscribe cannot null it between
			// the check and the call.
			var handler = PropertyChanged;
			if (handler != null) {
				// Handlers run synchronously on the setter's thread, before the setter returns.
				handler(this, eventArgs);
			}
		}

		#endregion
	}
}
