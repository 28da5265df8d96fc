/*
 * Prepares an authenticated web view of reports. When the device is online, Init loads the config
 * and organisation info, builds the base URL and picks a legacy role from the admin flag and the
 * user's roles. It then logs in with the device token to get a cookie container and adds an
 * AuthToken cookie carrying URL-encoded JSON of the V2 token, device id and user id. Finally it
 * publishes ReportsUrl as the base URL plus the relative path. When offline, it shows an alert and
 * pops the page. Loading starts true and is cleared by Init and by the view's navigation handlers.
 */
using Capture.Mobile.Common;
using Capture.Mobile.Services;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using WELVOTO.Mobile.Core.State;
using Capture.Mobile.ViewModels;
using Newtonsoft.Json;
using Plugin.Connectivity;
using System;
using System.Net;
using System.Linq;
using System.Threading.Tasks;
using Capture.Mobile.Resx;
using Xamarin.Forms;
using Xamvvm;
using Capture.Mobile.Shared;

namespace Capture.Mobile.Views
{
    public class ReportsPageModel : CaptureBasePageModel
    {
        private readonly IConfigService _configService;
        private readonly IAccountService _accountService;
        private bool _loading;
        private string _reportsUrl;
        private CookieContainer _cookies;

        private readonly bool _isAdmin;
        private readonly string _url;

        public bool Loading {
            get { return _loading; }
            set
            {
                // Skipping equal values means repeated navigation events do not raise redundant
                // change notifications.
                if (_loading == value) return;
                _loading = value;
                OnPropertyChanged("Loading");
            }
        }

        public string ReportsUrl {
            get { return _reportsUrl; }
            private set
            {
                if (string.Equals(_reportsUrl, value, StringComparison.Ordinal)) return;
                _reportsUrl = value;
                OnPropertyChanged("ReportsUrl");
            }
        }
        public CookieContainer Cookies {
            get { return _cookies; }
            private set
            {
                // CookieContainer does not override Equals, so this is a reference comparison and
                // only a new container raises a notification.
                if (Equals(_cookies, value)) return;
                _cookies = value;
                OnPropertyChanged("Cookies");
            }
        }

        /// <summary>
        /// url is appended to the base URL, and isAdmin only requests the admin role; the user must
        /// still hold it.
        /// </summary>
        public ReportsPageModel(string url, bool isAdmin)
        {
            _url = url;
            _isAdmin = isAdmin;
            Loading = true;
            _configService = new ConfigService();
            _accountService = new AccountService();
        }
        internal override void OnNavigateAway()
        {
            // Remove the page from navigation cache
            this.RemovePageTypeFromCache<ReportsPageModel>();
            base.OnNavigateAway();
        }
        internal override async Task Init()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                if (_configService != null)
                {
                    Config config = await _configService.GetConfig();
                    OrganisationDetails orgInfo = await _configService.GetOrgInfo();
                    string authToken = DeviceSettings.Instance.AuthToken;
                    // config.BaseUrl is used as a format string, with the organisation URL
                    // substituted for {0}.
                    var baseUrl = string.Format(config.BaseUrl, orgInfo.Url);
                    // The role defaults to Teacher. It becomes AdminSchool only when admin is
                    // requested and the user holds Admin; otherwise it becomes SeniorTeacher
                    // whenever that role is held.
                    var role = LegacyRoles.Teacher.ToString();
                    if (_isAdmin && CaptureSettings.Instance.Roles.Contains(OrganisationRole.Admin))
                    {
                        role = LegacyRoles.AdminSchool.ToString();
                    }
                    else if (CaptureSettings.Instance.Roles.Contains(OrganisationRole.SeniorTeacher))
                    {
                        role = LegacyRoles.SeniorTeacher.ToString();
                    }
                    try
                    {
                        var cookies = await _accountService.LoginWithToken(new LoginToken
                        {
                            Token = authToken,
                            Role = role
                        }, baseUrl);
                        Cookies = cookies;
                        // The JSON is URL-encoded because its quotes and commas are not allowed in
                        // a raw cookie value.
                        var escapedAuthToken = WebUtility.UrlEncode(JsonConvert.SerializeObject(
                            new AccessTokenV2
                            {
                                access_token = DeviceSettings.Instance.AuthTokenV2,
                                deviceId = DeviceSettings.Instance.DeviceId,
                                userId = CaptureSettings.Instance.LoggedInUser.UserId
                            }));
                        var authTokenBaseUrl = new Uri(baseUrl);
                        // The cookie is scoped to the base URL so it is sent with the report
                        // requests.
                        Cookies.Add(authTokenBaseUrl, new Cookie("AuthToken", escapedAuthToken));

                    }
                    catch (Exception)
                    {
                        // A login failure only raises an alert; ReportsUrl is still set below, so
                        // the page loads without the login cookies.
                        await DisplayAlertRequest(AppResources.UnexpectedError);
                    }
                    ReportsUrl = baseUrl + _url;
                    Loading = false;
                }
            }
            else
            {
                await DisplayAlertRequest(Resx.AppResources.DeviceOfflineMsg);
                // The pop is marshalled to the main thread because page navigation must run on the
                // UI thread.
                Device.BeginInvokeOnMainThread(async () => 
                {
                    await this.PopPageAsync(true);
                });
            }
            // Runs on both the online and the offline path.
            await base.Init();
        }
        private async Task DisplayAlertRequest(string message)
        {
            await DisplayAlert(AppResources.Reports, message, AppResources.OkButton);
        }

    }
    public class AccessTokenV2
    {
        /// <summary>
        /// The lowercase property names become the JSON keys under default serializer settings.
        /// </summary>
        public string access_token { get; set; }
        public Guid userId { get; set; }
        public Guid deviceId { get; set; }
    }
}
