/*
 * Holds device-wide settings and credentials in one shared instance, mirroring most of them to
 * LocalStorage under fixed keys. Each persisted setter updates its backing field and then writes
 * the value, or deletes the key when the value counts as absent. SetValues loads the stored values
 * back into the fields at start-up, marks the instance as loaded and raises LoadComplete. Until
 * SetValues has finished, every stored property reads as its type's default.
 */
using System;
using System.Threading.Tasks;
using WELVOTO.Mobile.Core.Sync;
using WELVOTO.Mobile.Models.Transport;

namespace WELVOTO.Mobile.Core.State
{
    /// <summary>
    /// Stores the internal state of the device, such as current user 
    /// and authentication tokens.
    /// </summary>
    public sealed class DeviceSettings
    {
        /// <summary>
        /// Only this shared instance is used within the shown code, so every caller sees the same
        /// tokens and identifiers.
        /// </summary>
        public static DeviceSettings Instance { get; } = new DeviceSettings();

        /// <summary>
        /// Stays false until SetValues has read every stored key, which lets callers tell loaded
        /// defaults from not-yet-loaded ones.
        /// </summary>
        public bool Instantiated { get; private set; }

        /// <summary>
        /// ApiBaseUrl, AppId and IsParentApp are never stored; they are set only from the SetValues
        /// arguments on each run.
        /// </summary>
        public string ApiBaseUrl { get; private set; }

        /// <summary>
        /// Gets a value denoting the app that's running.
        /// </summary>
        public string AppId { get; private set; }

        public bool IsParentApp { get; private set; }

        #region Shared properties between all apps

        private AccessTokenResponse _accessTokenResponse;

        public AccessTokenResponse AccessTokenResponse
        {
            get { return _accessTokenResponse; }
            set
            {
                // The field is updated first, and a null value removes the stored entry instead of
                // saving null.
                _accessTokenResponse = value;

                if (value != null)
                    LocalStorage.SaveByKey("AccessTokenResponse", value);
                else
                    LocalStorage.DeleteForKey("AccessTokenResponse");
            }
        }

        private string _authToken;

        public string AuthToken
        {
            get { return _authToken; }
            set
            {
                _authToken = value;

                // An empty string is treated like null, so setting "" deletes the stored token
                // rather than saving it.
                if (!string.IsNullOrEmpty(value))
                    LocalStorage.SaveByKey("auth-token", value);
                else
                    LocalStorage.DeleteForKey("auth-token");
            }
        }

        private string _authTokenv2;

        public string AuthTokenV2
        {
            get { return _authTokenv2; }
            set
            {
                _authTokenv2 = value;

                if (!string.IsNullOrEmpty(value))
                    LocalStorage.SaveByKey("auth-tokenv2", value);
                else
                    LocalStorage.DeleteForKey("auth-tokenv2");
            }
        }

        private Guid _deviceId;

        public Guid DeviceId
        {
            get { return _deviceId; }
            set
            {
                _deviceId = value;

                // Guid.Empty means no device id, so it removes the key instead of storing a zero
                // Guid.
                if (value != Guid.Empty)
                    LocalStorage.SaveByKey("device-Id", value);
                else
                    LocalStorage.DeleteForKey("device-Id");
            }
        }

        private string _pushNotificationsToken;
        /// <summary>
        /// Stores the token to use for push notifications.
        /// </summary>
        public string PushNotificationsToken
        {
            get { return _pushNotificationsToken; }
            set
            {
                _pushNotificationsToken = value;

                if (!string.IsNullOrEmpty(value))
                    LocalStorage.SaveByKey("PushNotificationToken", value);
                else
                    LocalStorage.DeleteForKey("PushNotificationToken");
            }
        }

        private Guid _userId;

        public Guid UserId
        {
            get { return _userId; }
            set
            {
                _userId = value;

                if (value != Guid.Empty)
                    LocalStorage.SaveByKey("user-Id", value);
                else
                    LocalStorage.DeleteForKey("user-Id");
            }
        }

        /// <summary>
        /// Gets/sets the long value representing the current amplitude session or -1.
        /// </summary>
        public long AmplitudeSessionId { get; set; } = -1;

        private Guid? _signalRPartitionId;

        public Guid? SignalRPartitionId
        {
            get { return _signalRPartitionId; }
            set
            {
                _signalRPartitionId = value;

                // Both null and Guid.Empty delete the stored key; setting Guid.Empty leaves
                // Guid.Empty in the field but nothing in storage.
                if (value.HasValue && value.Value != Guid.Empty)
                    LocalStorage.SaveByKey("SignalRPartitionId", value);
                else
                    LocalStorage.DeleteForKey("SignalRPartitionId");
            }
        }

        private bool? _enableExperimentalFeatures;

        public bool? EnableExperimentalFeatures
        {
            get
            {
                return _enableExperimentalFeatures;
            }

            set
            {
                _enableExperimentalFeatures = value;

                // Unlike the other persisted properties, null is passed to SaveByKey rather than
                // deleting the key.
                LocalStorage.SaveByKey("ExperimentalFeatures", value);
            }
        }

        private bool? _enableDiagnosticFeatures;

        public bool? EnableDiagnosticFeatures
        {
            get
            {
                return _enableDiagnosticFeatures;
            }

            set
            {
                _enableDiagnosticFeatures = value;

                LocalStorage.SaveByKey("DiagnosticFeatures", value);
            }
        }
        #endregion

        public event EventHandler LoadComplete;

        /// <summary>
        /// Must complete before stored values are read; values set through the properties before it
        /// runs are replaced by what it loads.
        /// </summary>
        public async Task SetValues(string baseUrl, string appId, bool isParentApp)
        {
            AppId = appId;
            ApiBaseUrl = baseUrl;
            IsParentApp = isParentApp;

            // Assigns the backing fields directly, bypassing the setters, so loading does not
            // write each value straight back to storage.
            _deviceId = await LocalStorage.GetSingleValueByKeyAsync<Guid>("device-Id");
            _userId = await LocalStorage.GetSingleValueByKeyAsync<Guid>("user-Id");
            _accessTokenResponse = await LocalStorage.GetSingleValueByKeyAsync<AccessTokenResponse>("AccessTokenResponse");
            _authToken = await LocalStorage.GetSingleValueByKeyAsync<string>("auth-token");
            _authTokenv2 = await LocalStorage.GetSingleValueByKeyAsync<string>("auth-tokenv2");
            _pushNotificationsToken = await LocalStorage.GetSingleValueByKeyAsync<string>("PushNotificationToken");
            _signalRPartitionId = await LocalStorage.GetSingleValueByKeyAsync<Guid?>("SignalRPartitionId");
            _enableExperimentalFeatures = await LocalStorage.GetSingleValueByKeyAsync<bool?>("ExperimentalFeatures");
            _enableDiagnosticFeatures = await LocalStorage.GetSingleValueByKeyAsync<bool?>("DiagnosticFeatures");

            // Set only after all nine reads have completed, so a handler checking it sees fully
            // loaded values.
            Instantiated = true;

            // Raised with null event arguments, so handlers must not rely on them.
            LoadComplete?.Invoke(this, null);
        }
    }
}
