/*
 * Page model for a terms-and-conditions acceptance screen tied to one employee id. Init reads the
 * terms version and URL from the app config's settings, takes the employee store from global app
 * state and creates the accept command. Running that command dispatches an acceptance event with
 * the loaded version to the store, then navigates to the sync page. Init must finish before the
 * command exists or the version is set.
 */
using Capture.Mobile.State.Employees;
using Xamvvm;
using System.Windows.Input;
using Xamarin.Forms;
using System;
using AsNum.XFControls;
using Capture.Mobile.Common;
using Capture.Mobile.State.Employees.Events;
using System.Threading.Tasks;
using Capture.Mobile.Services;

namespace Capture.Mobile.Views.LoggedOutViews
{
    public class GDPRAgrrementPageModel : CaptureBasePageModel
    {
        public ICommand AcceptCommand
        {
            get { return _acceptCommand; }
            set
            {
                if (Equals(_acceptCommand, value)) return;
                _acceptCommand = value;
                OnPropertyChanged();
            }
        }

        public bool IsAccepted
        {
            get { return _isAccepted; }
            set
            {
                if (_isAccepted == value) return;
                _isAccepted = value;
                OnPropertyChanged();
            }
        }

        public string TandCurl
        {
            get { return _tandCurl; }
            set
            {
                if (System.String.Equals(_tandCurl, value, System.StringComparison.Ordinal)) return;
                _tandCurl = value;
                OnPropertyChanged();
            }
        }

        public bool ShowLoading
        {
            get { return _showLoading; }
            set
            {
                if (_showLoading == value) return;
                _showLoading = value;
                OnPropertyChanged();
            }
        }

        private ICommand _acceptCommand;
        private bool _isAccepted;
        /// <summary>
        /// A public field rather than a property because Init passes it directly as an out
        /// argument; it keeps "" when the config or its settings are null.
        /// </summary>
        public string TacVersion = "";
        private readonly ConfigService _configService;
        private EmployeeStore _employeeStore;
        private readonly System.Guid _employeeId;
        private string _tandCurl;
        private bool _showLoading;

        public GDPRAgrrementPageModel(System.Guid employeeId)
        {
            _employeeId = employeeId;
            _configService = new ConfigService();
        }

        internal override async Task Init()
        {
            await base.Init();

             // The store is taken from global state here, not in the constructor, so it reflects
             // the state at page initialisation.
             _employeeStore = App.State?.Employees;
            
            var config = await _configService.GetConfig();
            config?.AppSettings?.TryGetValue(TypedAppConfig.Current.TermsAndConditionsVersion, out TacVersion);
            // Comparing with true turns the null produced by a missing config or settings into
            // false, so the URL falls back to "".
            TandCurl = config?.AppSettings?.TryGetValue(TypedAppConfig.Current.TermsAndConditionsNurseryUrl, out var tandcurl1) == true ? tandcurl1 : "";
            AcceptCommand = new BaseCommand(AcceptAsync);
            Utils.SendDataToAmplitude("GDPRAgrrementPage_Accept_Click");
        }

        private async Task AcceptAsync(object param)
        {
            ShowLoading = true;
            // The dispatch runs on a thread-pool thread, so the UI thread can show the loading
            // indicator meanwhile.
            await Task.Run(() =>
                 _employeeStore.Dispatch(new AcceptedTermsAndConditions(_employeeId, TacVersion)));
            await SafeNavigate<SyncDataModel>();
            // The loading flag is cleared only after navigation completes.
            ShowLoading = false;
        }
    }
}
