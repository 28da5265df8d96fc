/*
 * Drives a three-step organisation sign-up form. Step one collects personal and organisation
 * details, and step two must hold a password before moving on. Step three collects card and plan
 * details, but only when paid plans exist for the chosen organisation type and market. The
 * constructor fills the picker lists and selection commands, while Init builds the step and
 * Register commands, so Init must run before the view uses those bindings. Subscription options
 * fetched in ProceedToStep2 are kept in memberSubscriptionOptions and reused by the price
 * calculation and the card step. Validation failures, card errors and server error keys are raised
 * through DisplayAlertRequest for the view to show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using Capture.Mobile.Services.LocalModels;
using Capture.Mobile.Services;
using Capture.Mobile.Shared.Constants;
using Plugin.DeviceInfo;
using Capture.Mobile.Resx;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.Shared.Enums;
using Plugin.Connectivity;
using WELVOTO.Mobile.Core;
using WELVOTO.Mobile.Core.DependencyServices;
using WELVOTO.Mobile.Core.State;
using WELVOTO.Mobile.Core.Sync;
using System.Threading.Tasks;

using Xamvvm;

namespace Capture.Mobile.Views.LoggedOutViews
{
    public class RegisterModel : SplashPageModelBase
    {
		private readonly IOrganisationService _organisationService;
        private readonly ConfigService _configService;
        /// <summary>
        /// Organisation-size pickers are built from these three values: sizes run from
        /// minMemberCount up to maxMemberCount in steps of incrementMember, and a picker index maps
        /// back to a count as index * incrementMember + minMemberCount.
        /// </summary>
        const int incrementMember = 5;
        const int maxMemberCount = 200;
        const int minMemberCount = 10;

		private OrganisationType _selectedOType;
		private SubscriptionType _selectedSubscriptionType;
		/// <summary>
		/// Filled by ProceedToStep2 from the config service and read by
		/// CalculateAnnualSubscriptionValue and ProceedToStep3. It starts empty, so price lookups
		/// should not run before step two has loaded it.
		/// </summary>
		private List<MemberSubscriptionOption> memberSubscriptionOptions;
		/// <summary>
		/// Chooses the payment path. It is set to true in ProceedToStep2 when options come back
		/// non-empty, and reset to false only when a country is picked. When true, the card step is
		/// shown and Register goes through card tokenising; otherwise Register calls the plain
		/// account registration.
		/// </summary>
		private bool _subscriptionsEnabled;
		/// <summary>
		/// Set by CalculateAnnualSubscriptionValue to the Id of the option matching the chosen
		/// schedule, then copied into RegisterInfo.SubscriptionReference just before a card token
		/// is requested.
		/// </summary>
		private string _selectedSubscriptionId = string.Empty;
		private IStripeHelper _stripeService;

        /// <summary>
        /// The view subscribes to this event and shows the passed text as an alert. Every
        /// validation message and error in this model goes through it, and nothing is shown if no
        /// handler is attached.
        /// </summary>
        public event EventHandler<string> DisplayAlertRequest;

		#region Properties
		/// <summary>
		/// IsStep1, IsStep2 and IsStep3 control which panel of the form is visible. The commands in
		/// Init set all three together so that at most one is true after each move.
		/// </summary>
		bool isStep1 = true;
		public bool IsStep1
		{
			get { return isStep1; }
			set 
			{
				if (isStep1 == value)
					return;
				
				isStep1 = value;
				OnPropertyChanged ("IsStep1");
			}
		}

		bool isStep2 = false;
		public bool IsStep2
		{
			get { return isStep2; }
			set 
			{
				if (isStep2 == value)
					return;
				
				isStep2 = value;
				OnPropertyChanged ("IsStep2");
			}
		}

		bool isStep3 = false;
		public bool IsStep3
		{
			get { return isStep3; }
			set 
			{
				if (isStep3 == value)
					return;
				
				isStep3 = value;
				OnPropertyChanged ("IsStep3");
			}
		}

		/// <summary>
		/// IsNext and IsRegister select which button the second step shows. Next leads to the card
		/// step when subscriptions are enabled, and Register submits straight away when they are
		/// not.
		/// </summary>
		bool isNext = false;
		public bool IsNext
		{
			get { return isNext; }
			set 
			{
				if (isNext == value)
					return;
				
				isNext = value;
				OnPropertyChanged ("IsNext");
			}
		}

		bool isRegister = false;
		public bool IsRegister
		{
			get { return isRegister; }
			set 
			{
				if (isRegister == value)
					return;
				
				isRegister = value;
				OnPropertyChanged ("IsRegister");
			}
		}

		RegisterOrganisation registerInfo;
		public RegisterOrganisation RegisterInfo
		{
			get { return registerInfo; }
			set 
			{
				if (Equals(registerInfo,value))
					return;
				
				registerInfo = value;
				OnPropertyChanged ("RegisterInfo");
			}
		}

		ICommand backtoStep1;
		public ICommand BackToStep1
		{
			get { return backtoStep1; }
			private set
			{
				if (Equals(backtoStep1,value))
					return;
				
				backtoStep1 = value;
				OnPropertyChanged ("BackToStep1");
			}
		}

		ICommand backtoStep2;
		public ICommand BackToStep2
		{
			get { return backtoStep2; }
			private set
			{
				if (Equals(backtoStep2,value))
					return;
				
				backtoStep2 = value;
				OnPropertyChanged ("BackToStep2");
			}
		}

		ICommand proceedToStep2;
		public ICommand ProceedToStep2
		{
			get { return proceedToStep2; }
			private set
			{
				if (Equals(proceedToStep2,value))
					return;
				
				proceedToStep2 = value;
				OnPropertyChanged ("ProceedToStep2");
			}
		}

		ICommand proceedToStep3;
		public ICommand ProceedToStep3
		{
			get { return proceedToStep3; }
			private set
			{
				if (Equals(proceedToStep3,value))
					return;
				
				proceedToStep3 = value;
				OnPropertyChanged ("ProceedToStep3");
			}
		}

		ICommand register;
		public ICommand Register
		{
			get { return register; }
			private set
			{
				if (Equals(register,value))
					return;
				
				register = value;
				OnPropertyChanged ("Register");
			}
		}

		/// <summary>
		/// Drives the busy indicator during Register. Each early exit and error handler sets it
		/// back to false so the view does not stay locked.
		/// </summary>
		bool loading;
		public bool Loading
		{
			get { return loading; }
			set 
			{
				if (loading == value)
					return;
				
				loading = value;
				OnPropertyChanged ("Loading");
			}
		}

		/// <summary>
		/// The string setters in this class compare ignoring case, so assigning a value that
		/// differs only in letter case neither stores it nor raises PropertyChanged.
		/// </summary>
		string organisationTypeSelected;
		public string OrganisationTypeSelected
		{
			get { return organisationTypeSelected; }
			set 
			{
				if (string.Equals(organisationTypeSelected,value,StringComparison.OrdinalIgnoreCase))
					return;
				
				organisationTypeSelected = value;
				OnPropertyChanged ("OrganisationTypeSelected");
			}
		}

		string countryCode;
		public string CountryCode
		{
			get { return countryCode; }
			set 
			{
				if (string.Equals(countryCode,value,StringComparison.OrdinalIgnoreCase))
					return;
				
				countryCode = value;
				OnPropertyChanged ("CountryCode");
			}
		}

		string countryText;
		public string CountryText
		{
			get { return countryText; }
			set
			{
				if (string.Equals (countryText, value, StringComparison.OrdinalIgnoreCase))
					return;

				countryText = value;
				OnPropertyChanged ("CountryText");
			}
		}

		string phonePrefixText;
		public string PhonePrefixText
		{
			get { return phonePrefixText; }
			set
			{
				if (string.Equals (phonePrefixText, value, StringComparison.OrdinalIgnoreCase))
					return;

				phonePrefixText = value;
				OnPropertyChanged ("PhonePrefixText");
			}
		}

		ObservableCollection<string> countrySelectOptions;
		public ObservableCollection<string> CountrySelectOptions
		{
			get { return countrySelectOptions; }
			set 
			{
				if (Equals(countrySelectOptions,value))
					return;

				countrySelectOptions = value;
				OnPropertyChanged ("CountrySelectOptions");
			}
		}

		ObservableCollection<string> organisationTypes;
		public ObservableCollection<string> OrganisationTypes
		{
			get { return organisationTypes; }
			set 
			{
				if (Equals(organisationTypes,value))
					return;
				
				organisationTypes = value;
				OnPropertyChanged ("OrganisationTypes");
			}
		}

		ObservableCollection<string> phonePrefixSelectOptions;
		public ObservableCollection<string> PhonePrefixSelectOptions
		{
			get { return phonePrefixSelectOptions; }
			set 
			{
				if (Equals(phonePrefixSelectOptions,value))
					return;
				
				phonePrefixSelectOptions = value;
				OnPropertyChanged ("PhonePrefixSelectOptions");
			}
		}

		int selectedCountryIndex;
		public int SelectedCountryIndex
		{
			get { return selectedCountryIndex; }
			set 
			{
				if (selectedCountryIndex == value)
					return;
				
				selectedCountryIndex = value;
				OnPropertyChanged ("SelectedCountryIndex");
			}
		}

		int selectedPhonePrefixIndex;
		public int SelectedPhonePrefixIndex
		{
			get { return selectedPhonePrefixIndex; }
			set 
			{
				if (selectedPhonePrefixIndex == value)
					return;
				
				selectedPhonePrefixIndex = value;
				OnPropertyChanged ("SelectedPhonePrefixIndex");
			}
		}

		string subscriptionTypeText;
		public string SubscriptionTypeText
		{
			get { return subscriptionTypeText; }
			set
			{
				if (string.Equals (subscriptionTypeText, value, StringComparison.OrdinalIgnoreCase))
					return;

				subscriptionTypeText = value;
				OnPropertyChanged ("SubscriptionTypeText");
			}
		}

		string mobile;
		public string Mobile
		{
			get { return mobile; }
			set
			{
				if (string.Equals (mobile, value, StringComparison.OrdinalIgnoreCase))
					return;

				mobile = value;
				OnPropertyChanged ("Mobile");
			}
		}

		ICommand countrySelectedCommand;
		public ICommand CountrySelectedCommand
		{
			get { return countrySelectedCommand; }
			set 
			{
				if (Equals(countrySelectedCommand,value))
					return;
				
				countrySelectedCommand = value;
				OnPropertyChanged ("CountrySelectedCommand");
			}
		}

		ObservableCollection<string> _organisationSize;
		public ObservableCollection<string> OrganisationSize
		{
			get { return _organisationSize; }
			set 
			{
				if (Equals(_organisationSize,value))
					return;
				
				_organisationSize = value;
				OnPropertyChanged ("OrganisationSize");
			}
		}

		ObservableCollection<string> _expiryMonth;
		public ObservableCollection<string> ExpiryMonth
		{
			get { return _expiryMonth; }
			set 
			{
				if (Equals(_expiryMonth,value))
					return;
				
				_expiryMonth = value;
				OnPropertyChanged ("ExpiryMonth");
			}
		}

		ObservableCollection<string> _expiryYear;
		public ObservableCollection<string> ExpiryYear
		{
			get { return _expiryYear; }
			set 
			{
				if (Equals(_expiryYear,value))
					return;
				
				_expiryYear = value;
				OnPropertyChanged ("ExpiryYear");
			}
		}

		ICommand _orgSizeselectedCommand;
		public ICommand OrgSizeSelectedCommand
		{
			get { return _orgSizeselectedCommand; }
			set 
			{
				if (Equals(_orgSizeselectedCommand,value))
					return;
				
				_orgSizeselectedCommand = value;
				OnPropertyChanged ("OrgSizeSelectedCommand");
			}
		}

		ICommand orgSelectedCommand;
		public ICommand OrgSelectedCommand
		{
			get { return orgSelectedCommand; }
			set 
			{
				if (Equals(orgSelectedCommand,value))
					return;
				
				orgSelectedCommand = value;
				OnPropertyChanged ("OrgSelectedCommand");
			}
		}

		string _capturePortalValue = string.Empty;
		public string CapturePortalValue
		{
			get { return _capturePortalValue; }
			set
			{
				if (string.Equals (_capturePortalValue, value, StringComparison.OrdinalIgnoreCase))
					return;

				_capturePortalValue = value;
				OnPropertyChanged ("CapturePortalValue");
			}
		}

		string _savedAmountOnAnnual = string.Empty;
		public string SavedAmountOnAnnualValue
		{
			get { return _savedAmountOnAnnual; }
			set
			{
				if (string.Equals (_savedAmountOnAnnual, value, StringComparison.OrdinalIgnoreCase))
					return;

				_savedAmountOnAnnual = value;
				OnPropertyChanged ("SavedAmountOnAnnualValue");
			}
		}

		string _annualSubscription = string.Empty;
		public string AnnualSubscriptionValue
		{
			get { return _annualSubscription; }
			set
			{
				if (string.Equals (_annualSubscription, value, StringComparison.OrdinalIgnoreCase))
					return;

				_annualSubscription = value;
				OnPropertyChanged ("AnnualSubscriptionValue");
			}
		}

		string _orgSizeText = string.Empty;
		public string OrgSizeText
		{
			get { return _orgSizeText; }
			set
			{
				if (string.Equals (_orgSizeText, value, StringComparison.OrdinalIgnoreCase))
					return;

				_orgSizeText = value;
				OnPropertyChanged ("OrgSizeText");
			}
		}

		string _subscriptionCost = string.Empty;
		public string SubscriptionCost
		{
			get { return _subscriptionCost; }
			set
			{
				if (string.Equals (_subscriptionCost, value, StringComparison.OrdinalIgnoreCase))
					return;

				_subscriptionCost = value;
				OnPropertyChanged ("SubscriptionCost");
			}
		}

		private string _SelectedSubscriptionType = string.Empty;
		public string SelectedSubscriptionType
		{
			get { return _SelectedSubscriptionType; }
			set
			{
				if (string.Equals (_SelectedSubscriptionType, value, StringComparison.OrdinalIgnoreCase))
					return;

				_SelectedSubscriptionType = value;
				OnPropertyChanged ("SelectedSubscriptionType");
			}
		}

		ICommand paymentScheduleSelectedCommand;
		public ICommand PaymentScheduleSelectedCommand
		{
			get { return paymentScheduleSelectedCommand; }
			set 
			{
				if (Equals(paymentScheduleSelectedCommand,value))
					return;
				
				paymentScheduleSelectedCommand = value;
				OnPropertyChanged ("PaymentScheduleSelectedCommand");
			}
		}

		ICommand monthSelectedCommand;
		public ICommand MonthSelectedCommand
		{
			get { return monthSelectedCommand; }
			set 
			{
				if (Equals(monthSelectedCommand,value))
					return;
				
				monthSelectedCommand = value;
				OnPropertyChanged ("MonthSelectedCommand");
			}
		}

		ICommand yearSelectedCommand;
		public ICommand YearSelectedCommand
		{
			get { return yearSelectedCommand; }
			set 
			{
				if (Equals(yearSelectedCommand,value))
					return;
				
				yearSelectedCommand = value;
				OnPropertyChanged ("YearSelectedCommand");
			}
		}

		ObservableCollection<string> subscriptionTypes;
		public ObservableCollection<string> SubscriptionTypes
		{
			get { return subscriptionTypes; }
			set 
			{
				if (Equals(subscriptionTypes,value))
					return;
				
				subscriptionTypes = value;
				OnPropertyChanged ("SubscriptionTypes");
			}
		}

		bool isMonthly;
		public bool IsMonthly
		{
			get { return isMonthly; }
			set 
			{
				if (isMonthly == value)
					return;
				
				isMonthly = value;
				OnPropertyChanged ("IsMonthly");
			}
		}

		string _cardNumber;
		public string CardNumber
		{
			get { return _cardNumber; }
			set
			{
				if (string.Equals (_cardNumber, value, StringComparison.OrdinalIgnoreCase))
					return;

				_cardNumber = value;
				OnPropertyChanged ("CardNumber");
			}
		}

		string _securityNumber;
		public string SecurityNumber
		{
			get { return _securityNumber; }
			set
			{
				if (string.Equals (_securityNumber, value, StringComparison.OrdinalIgnoreCase))
					return;

				_securityNumber = value;
				OnPropertyChanged ("SecurityNumber");
			}
		}

		int selectedOrgSizeIndex = 0;
		public int SelectedOrgSizeIndex
		{
			get { return selectedOrgSizeIndex; }
			set 
			{
				if (selectedOrgSizeIndex == value)
					return;
				
				selectedOrgSizeIndex = value;
				OnPropertyChanged ("SelectedOrgSizeIndex");
			}
		}

		string _organisationSizeText;
		public string OrganisationSizeText
		{
			get { return _organisationSizeText; }
			set
			{
				if (string.Equals (_organisationSizeText, value, StringComparison.OrdinalIgnoreCase))
					return;

				_organisationSizeText = value;
				OnPropertyChanged ("OrganisationSizeText");
			}
		}

		string expiryMonthText;
		public string ExpiryMonthValue
		{
			get { return expiryMonthText; }
			set
			{
				if (string.Equals (expiryMonthText, value, StringComparison.OrdinalIgnoreCase))
					return;

				expiryMonthText = value;
				OnPropertyChanged ("ExpiryMonthValue");
			}
		}

		string expiryYearText;
		public string ExpiryYearValue
		{
			get { return expiryYearText; }
			set
			{
				if (string.Equals (expiryYearText, value, StringComparison.OrdinalIgnoreCase))
					return;

				expiryYearText = value;
				OnPropertyChanged ("ExpiryYearValue");
			}
		}

		int selectedPaymentIndex;
		public int SelectedPaymentIndex
		{
			get { return selectedPaymentIndex; }
			set 
			{
				if (selectedPaymentIndex == value)
					return;
				
				selectedPaymentIndex = value;
				OnPropertyChanged ("SelectedPaymentIndex");
			}
		}

		/// <summary>
		/// Holds a placeholder until CountrySelectedCommand replaces it with the chosen country's
		/// market. It is passed to the config service when fetching subscription options and the
		/// card service key.
		/// </summary>
		Market marketselected = (Market)(-1);
		#endregion
		#region Constructor
		public RegisterModel()
        {
			// The picker lists built here index in step with Countries.Get(): CountrySelectOptions
			// and PhonePrefixSelectOptions take one entry per country in the same order.
			RegisterInfo = new RegisterOrganisation ();
            _configService = new ConfigService();
            CountrySelectOptions = new ObservableCollection<string>(GetCountryNames());
			OrganisationTypes = new ObservableCollection<string> (Utils.ConvertEnumToReadableList<OrganisationType> ().ToList ());
			PhonePrefixSelectOptions = new ObservableCollection<string> (GetPhonePrefixCodesList ());
			_organisationService = new OrganisationService ();
			memberSubscriptionOptions = new List<MemberSubscriptionOption> ();
			SubscriptionTypes = new ObservableCollection<string> ();
			_selectedSubscriptionType = SubscriptionType.Monthly;
			SelectedSubscriptionType = _selectedSubscriptionType.ToString ();
			// _selectedOType still holds its default enum value at this point, so the displayed
			// organisation type starts as that default's name.
			OrganisationTypeSelected = _selectedOType.ToString ();
			_selectedSubscriptionId = string.Empty;

            // The picker shows localised names from GetCountryNames, so the lookup accepts either
            // the raw country name or its resource translation. Picking a country clears
            // _subscriptionsEnabled and shows Next, so subscription options must be fetched again
            // in ProceedToStep2 for the new market.
            CountrySelectedCommand = new BaseCommand((param) =>
			{
                string countryName = param.ToString();
                Country selectedCountry = Countries.Get().FirstOrDefault(c => c.Name == countryName || AppResources.ResourceManager.GetString(c.Name) == countryName);

                CountryCode = selectedCountry?.Code;
                marketselected = (selectedCountry?.Market).Value;
				_subscriptionsEnabled = false;
				IsRegister = false;
				IsNext = true;
                PhonePrefixText = selectedCountry?.PhonePrefix;
			});

			OrgSelectedCommand = new BaseCommand((param) =>
			{
				// Enum.TryParse sets _selectedOType to the enum default when the chosen text does
				// not parse as a member name, so an unmatched choice silently resets the type.
				Enum.TryParse (OrganisationTypes.FirstOrDefault (x => x == param.ToString()), out _selectedOType);
			});

			PaymentScheduleSelectedCommand = new BaseCommand((param) =>
			{
				// Same parse rule as the organisation type. After the schedule changes, the
				// displayed prices are recalculated for the new schedule.
				Enum.TryParse (SubscriptionTypes.FirstOrDefault(x => x == param.ToString()), out _selectedSubscriptionType);
				SelectedSubscriptionType = _selectedSubscriptionType.ToString ();
				CalculateAnnualSubscriptionValue (_selectedOType, _selectedSubscriptionType);
			});

			OrgSizeSelectedCommand = new BaseCommand((param) =>
			{
				// Converts the picker position to a member count. For example, index 3 gives 3 * 5
				// + 10 = 25, matching the label "Up to 25 Members" that DisplayOrganisationSize
				// put at that position.
				RegisterInfo.MemberCount = (SelectedOrgSizeIndex * incrementMember) + minMemberCount;
				OrganisationSizeText = OrganisationSize [SelectedOrgSizeIndex];
				// Prices are recalculated only for the two schedules that have prices; with
				// SubscriptionType.None the displayed values are left as they were.
				if (_selectedSubscriptionType == SubscriptionType.Monthly || _selectedSubscriptionType == SubscriptionType.Annual) {
					CalculateAnnualSubscriptionValue (_selectedOType, _selectedSubscriptionType);
				}
			});

			MonthSelectedCommand = new BaseCommand((param) =>
			{
				ExpiryMonthValue = param.ToString();
			});

			YearSelectedCommand = new BaseCommand((param) =>
			{
				ExpiryYearValue = param.ToString ();
			});
        }

		#endregion

		#region Init

        /// <summary>
        /// Builds the navigation and submit commands, then calls base.Init last, so the commands
        /// exist before the base initialisation completes.
        /// </summary>
        internal override async Task Init()
        {
            if (App.Current != null && App.State != null)
            {
                var accountService = new AccountService();
            }

			// Returning to step one is the only move that re-enables the navigation back button;
			// moving forward to step two or three disables it.
			BackToStep1 = new BaseCommand((param) =>
			{
				IsStep1 = true;
				IsStep2 = false;
				IsStep3 = false;

				NavigationPage.SetHasBackButton((Page)this.GetCurrentPage(), true);
			});

			BackToStep2 = new BaseCommand((param) =>
			{
				IsStep1 = false;
				IsStep2 = true;
				IsStep3 = false;
			});

			// Checks the step-one fields in a fixed order and alerts on the first one missing, so
			// only one message appears per tap. Once those pass, it fetches subscription options
			// for the selected organisation type and market before checking the post code, then
			// advances to step two.
			ProceedToStep2 = new BaseCommand(async(param) => 
			{
				Utils.SendDataToAmplitude("RegisterPage_Register_PersonalInfo_Started");

				NavigationPage.SetHasBackButton((Page)this.GetCurrentPage(), false);

				if (string.IsNullOrEmpty(RegisterInfo.FirstName))
				{
					DisplayAlertRequest?.Invoke(this, AppResources.AskForForename);
				}
				else if (string.IsNullOrEmpty(RegisterInfo.LastName))
				{
					DisplayAlertRequest?.Invoke(this, AppResources.AskForSurname);
				}
				else if (string.IsNullOrEmpty(RegisterInfo.OrganisationName))
				{
					DisplayAlertRequest?.Invoke(this, AppResources.AskForOrganisationName);
				}
				else if (string.IsNullOrEmpty(_selectedOType.ToString()))
				{
					DisplayAlertRequest?.Invoke(this, AppResources.AskForOrgType);
				}
				else if (string.IsNullOrEmpty(RegisterInfo.Email))
				{
					DisplayAlertRequest?.Invoke(this, AppResources.AskForEmail);
				}
				else if (string.IsNullOrEmpty(CountryCode))
				{
					DisplayAlertRequest?.Invoke(this, AppResources.AskForCountry);
				}
				else
				{
					List<MemberSubscriptionOption> options;
					// The result replaces any earlier list. A null or empty result leaves
					// _subscriptionsEnabled as it was, which CountrySelectedCommand has already
					// set to false.
					options = await _configService.GetMemberSubscriptionInfo(_selectedOType, marketselected);
					memberSubscriptionOptions = options;

					if (memberSubscriptionOptions != null && memberSubscriptionOptions.Count > 0)
					{
						_subscriptionsEnabled = true;
					}

					if (string.IsNullOrEmpty(RegisterInfo.PostCode))
					{
						DisplayAlertRequest?.Invoke(this, AppResources.AskForPostCode);
					}
					else
					{
						Utils.SendDataToAmplitude("RegisterPage_Register_PersonalInfo_Ended");
						
						Utils.SendDataToAmplitude("RegisterPage_Register_OrganisationInfo_Started");
						if (!string.IsNullOrEmpty(RegisterInfo.OrganisationName))
						{
							// Derives a default portal URL from the organisation name by
							// lower-casing it and removing spaces, so "My Club North" becomes
							// "myclubnorth". The server can still reject it with
							// Organisation.UrlAlreadyRegistered or a URL validation key.
							RegisterInfo.Url = RegisterInfo.OrganisationName.ToLower().Replace(" ", "");
						}

						IsStep1 = false;
						IsStep3 = false;
						IsStep2 = true;

						// With paid options available, step two offers Next to reach the card
						// step; otherwise it offers Register directly.
						if (_subscriptionsEnabled)
						{
							IsNext = true;
							IsRegister = false;
						}
						else
						{
							IsNext = false;
							IsRegister = true;
						}

						Utils.SendDataToAmplitude("RegisterPage_Register_OrganisationInfo_Ended");
					}
				}
            });


			// Requires a password, then leaves step two. Step three is shown only when
			// subscriptions are enabled, and its month, year and size lists are built on first
			// entry and then reused. It also fills the schedule picker from the fetched options
			// and falls back to Monthly when no schedule is set before calculating prices.
			ProceedToStep3 = new BaseCommand((param) =>
			{
				NavigationPage.SetHasBackButton((Page)this.GetCurrentPage(), false);

				if (string.IsNullOrEmpty(RegisterInfo.Password))
				{
					DisplayAlertRequest?.Invoke(this, AppResources.AskForPassword);
				}
				else
				{
					if (_selectedSubscriptionType == SubscriptionType.Annual)
					{
						IsMonthly = true;
					}

					Utils.SendDataToAmplitude("RegisterPage_Register_PaymentInfo_Started");

					IsStep1 = false;
					IsStep2 = false;

					if (_subscriptionsEnabled)
					{
						IsStep3 = true;

						if (ExpiryMonth == null || ExpiryMonth.Count == 0)
						{
							ExpiryMonth = new ObservableCollection<string>(DisplayMonth());
						}

						if (ExpiryYear == null || ExpiryYear.Count == 0)
						{
							ExpiryYear = new ObservableCollection<string>(DisplayYear());
						}

						if (OrganisationSize == null || OrganisationSize.Count == 0)
						{
							OrganisationSize = new ObservableCollection<string>(DisplayOrganisationSize());
						}
						// Both branches index OrganisationSize by SelectedOrgSizeIndex, so the
						// text shown always matches the current picker position, which is 0 on
						// first entry.
						OrganisationSizeText = SelectedOrgSizeIndex == 0 ? OrganisationSize[0] : OrganisationSize[SelectedOrgSizeIndex];
						
						SubscriptionTypeText = _selectedSubscriptionType.ToString ();

						if (memberSubscriptionOptions != null && memberSubscriptionOptions.Count > 0)
						{
							SubscriptionTypes = new ObservableCollection<string>(from x in memberSubscriptionOptions select (x.SubscriptionType).ToString());

							if (_selectedSubscriptionType == SubscriptionType.None)
							{
								_selectedSubscriptionType = SubscriptionType.Monthly;
							}

							CalculateAnnualSubscriptionValue(_selectedOType, _selectedSubscriptionType);
						}
					}

					Utils.SendDataToAmplitude("RegisterPage_Register_PaymentInfo_Ended");
				}
			});

			// Submits the registration. Connectivity is checked first, then the password and
			// country, and then the full RegisterInfo is assembled. When subscriptions are
			// enabled, card fields are validated and a card token must be obtained before the
			// combined card-and-organisation call; otherwise a plain registration call is made.
			// Any exception is mapped to a message by RegisterOrganisationExceptions.
			Register = new BaseCommand(async (param) =>
			{
				Loading = true;

				if (!CrossConnectivity.Current.IsConnected)
				{
					Loading = false;
					DisplayAlertRequest?.Invoke(this, AppResources.InternetConnectionErrorMsg);
					return;
				}

				try
				{
					Utils.SendDataToAmplitude("RegisterPage_Register_Click_Started");

					if (string.IsNullOrEmpty(RegisterInfo.Password))
					{
						Loading = false;
						DisplayAlertRequest?.Invoke(this, AppResources.AskForPassword);
					}
					else
					{
						// The email is lower-cased before sending, so addresses differing only in
						// case are submitted alike.
						if (!string.IsNullOrEmpty(RegisterInfo.Email))
							RegisterInfo.Email = RegisterInfo.Email.ToLower();

						if (string.IsNullOrEmpty(CountryCode))
						{
							Loading = false;
							DisplayAlertRequest?.Invoke(this, "Please select a country");
						}
						else
						{
							// The mobile number is sent only when both parts are present, as
							// prefix followed by number, e.g. "+1" and "5550100" become
							// "+15550100".
							if (!string.IsNullOrEmpty(Mobile) && !string.IsNullOrEmpty(PhonePrefixText))
							{
								RegisterInfo.Mobile = PhonePrefixText + Mobile;
							}

							RegisterInfo.CountryCode = CountryCode;
							// Converts the country's market value to the model's own Market enum
							// by its underlying value.
							RegisterInfo.Market = (WELVOTO.Mobile.Models.Constants.Market)(Countries.Get(CountryCode)?.Market).Value;
							RegisterInfo.DeviceInfo = new Shared.ReadModels.DeviceInfo()
							{
								Version = CrossDeviceInfo.Current.Version,
								Model = CrossDeviceInfo.Current.Model,
								Platform = CrossDeviceInfo.Current.Platform.ToString(),
								Idiom = CrossDeviceInfo.Current.Idiom.ToString()
							};

							AccountService accountService = new AccountService();

							// A fresh device id is generated on each attempt. It is saved to
							// DeviceSettings only after a successful registration or when the
							// server reports the device as already registered.
							var deviceId = Guid.NewGuid();
							RegisterInfo.DeviceId = deviceId;

							RegisterOrganisationResponse response = new RegisterOrganisationResponse();

							if (_subscriptionsEnabled)
							{
								if (string.IsNullOrEmpty(CardNumber))
								{
									Loading = false;
									DisplayAlertRequest?.Invoke(this, AppResources.RequiredCardNumber);
									return;
								}
								else if (string.IsNullOrEmpty(SecurityNumber))
								{
									Loading = false;
									DisplayAlertRequest?.Invoke(this, AppResources.RequiredCVV);
									return;
								}
								else if (string.IsNullOrEmpty(ExpiryMonthValue))
								{
									Loading = false;
									DisplayAlertRequest?.Invoke(this, AppResources.InvalidExpiryDate);
									return;
								}
								else if (string.IsNullOrEmpty(ExpiryYearValue))
								{
									Loading = false;
									DisplayAlertRequest?.Invoke(this, AppResources.InvalidExpiryDate);
									return;
								}
								else
								{
									// An empty token means GetStripeCardToken failed or had no
									// key. In that case response stays the freshly constructed
									// object, so the success check below does not navigate.
									var stripeToken = await GetStripeCardToken();

									if (!string.IsNullOrEmpty(stripeToken))
									{
										response = await AddCardCreateOrganisation(stripeToken);
									}
								}
							}
							else
							{
								response = await accountService.RegisterOrganisation(RegisterInfo);
							}

							// Success is judged only by a non-empty OrganisationId. Local data is
							// cleared before the device id is stored and the login page is opened,
							// so earlier stored data does not carry over.
							if (response != null && response.OrganisationId != Guid.Empty)
							{
								await LocalStorage.ClearAllData();
								DeviceSettings.Instance.DeviceId = deviceId;
								Utils.SendDataToAmplitude("RegisterPage_Register_Click_End");
								await this.SafeNavigate<LoginPageModel, LoggedOutAppModel>(null);
							}
						}
					}
				}
				catch (Exception ex)
				{
					await RegisterOrganisationExceptions(ex);
				}
			});
            await base.Init();
        }

		/// <summary>
		/// DateTimeFormatInfo.MonthNames has thirteen entries, the last empty, so starting at 1 and
		/// stopping before the length yields twelve two-digit labels, "01" to "12". These labels
		/// are later parsed with Convert.ToInt32 for the card expiry.
		/// </summary>
		private List<string> DisplayMonth()
		{
			List<string> displayMonths = new List<string>();
			var monthNames = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.MonthNames;

			for (int i = 1; i < monthNames.Length; i++)
			{
				displayMonths.Add (string.Format ("{0:0#}", i));
			}

			return displayMonths;
		}

		/// <summary>
		/// Produces twelve years, from the current year through the current year plus eleven, as
		/// expiry-year choices.
		/// </summary>
		private List<string> DisplayYear()
		{
			List<string> displayYear = new List<string>();

			int year = DateTime.Now.Year;
			while (year <= DateTime.Now.Year + 11)
			{
				displayYear.Add(year.ToString());
				year++;
			}

			return displayYear;
		}

		/// <summary>
		/// The order of this list must match Countries.Get(), because the picker position and the
		/// phone prefix list both follow that order.
		/// </summary>
		private List<string> GetCountryNames()
        {
            List<string> countryNamesList = new List<string>();
            foreach (var country in Countries.Get())
            {
				// Try read from resource
				string countryName = AppResources.ResourceManager.GetString(country.Name);

				// Otherwise just show the name
				countryNamesList.Add (!string.IsNullOrEmpty(countryName) ? countryName : country.Name);
            }
            return countryNamesList;
        }

		/// <summary>
		/// One prefix per country, in Countries.Get() order, so a prefix shares its index with its
		/// country in the country picker.
		/// </summary>
		private List<string> GetPhonePrefixCodesList()
		{
			List<string> countries = new List<string> ();

			foreach (var country in Countries.Get()) 
			{
				countries.Add(country.PhonePrefix);
			}

			return countries;
		}

		private List<string> DisplayOrganisationSize()
		{
			List<string> organisationSize = new List<string>();

			// The step is incrementMember. With 10 and 200 this makes 39 labels, from "Up to 10
			// Members" to "Up to 200 Members".
			for (int i = minMemberCount; i <= maxMemberCount; i = i + incrementMember)
			{
				organisationSize.Add(string.Format("Up to {0} Members", i));
			}

			return organisationSize;
		}

		/// <summary>
		/// Fills the price labels from the option whose schedule matches sType. The base price is
		/// the required plan, and each organisation-size step adds one optional-plan price. It
		/// expects the list to hold an option for sType and a Monthly option with one required and
		/// one optional plan, because those lookups are dereferenced directly. oType is not read.
		/// </summary>
		private void CalculateAnnualSubscriptionValue(OrganisationType oType, SubscriptionType sType)
		{
			var sOption = memberSubscriptionOptions.FirstOrDefault (x => x.SubscriptionType == sType);
			_selectedSubscriptionId = memberSubscriptionOptions.FirstOrDefault (x => x.SubscriptionType == sType).Id;

			var capturePortalVal = memberSubscriptionOptions.FirstOrDefault (x => x.SubscriptionType == SubscriptionType.Monthly);
			var capturePortalValue = capturePortalVal.Plans.FirstOrDefault (a => a.Required == true).Price;

			var memberValue = capturePortalVal.Plans.FirstOrDefault (a => a.Required == false).Price;

			// The monthly reference total used for the annual saving. With monthly required 30,
			// optional 3 and size index 3, it is 30 + 3 * 3 = 39.
			var annualAmount = capturePortalValue + (SelectedOrgSizeIndex * memberValue);

			if (sOption != null && sOption.Plans != null && sOption.Plans.Count > 0)
			{
				if (sOption.Plans.Any (p => p.Required == true)) 
				{
					decimal reqPrice = sOption.Plans.FirstOrDefault (p => p.Required == true).Price;
					decimal optionalPrice = sOption.Plans.FirstOrDefault (p => p.Required == false).Price;
					var memberCount = sOption.Plans.FirstOrDefault (p => p.Required == true).MemberCount;

					CapturePortalValue = string.Format ("£ {0} {1}", reqPrice, AppResources.VATText);
					// For example, required 20, optional 2 and index 3 give an annual value of 20
					// + 3 * 2 = 26 and a SubscriptionCost of 2 * 3 = 6.
					AnnualSubscriptionValue = string.Format ("£ {0} {1}", (reqPrice + (SelectedOrgSizeIndex * optionalPrice)), AppResources.VATText);
					// The member count here starts from the required plan's MemberCount rather
					// than minMemberCount, so the label follows the server's plan size.
					OrgSizeText = string.Format ("Up to {0} Members :", ((SelectedOrgSizeIndex * incrementMember) + memberCount));
					SubscriptionCost = string.Format ("£ {0} {1}", (optionalPrice * SelectedOrgSizeIndex), AppResources.VATText);

					if (sType == SubscriptionType.Annual) 
					{
						IsMonthly = true;
						// The saving is the monthly reference total minus this option's total.
						// Continuing the examples, 39 - 20 - 6 = 13 is shown as "Save £ 13 per
						// year by paying annually".
						var savedAmount = annualAmount - reqPrice - (optionalPrice * SelectedOrgSizeIndex);
						SavedAmountOnAnnualValue = string.Format ("Save £ {0} per year by paying annually", savedAmount);
					} 
					else 
					{
						IsMonthly = false;
					}
				}
			}
		}

		/// <summary>
		/// Stores the chosen subscription id on RegisterInfo, fetches the publishable key for the
		/// selected market, and asks the platform card service for a token from the card fields. It
		/// returns an empty string when the key is empty or tokenising throws. A thrown message is
		/// matched against resource texts to pick a friendlier alert, and any other message is
		/// shown as it is.
		/// </summary>
		private async Task<string> GetStripeCardToken()
		{
			_stripeService = DependencyService.Get<IStripeHelper>();
			bool hasError = false;

			RegisterInfo.SubscriptionReference = _selectedSubscriptionId;

			string stripePublishableApiKey = await _configService.GetStripeApiPublicKey(marketselected);
			string stripeToken = string.Empty;

			if (!string.IsNullOrEmpty(stripePublishableApiKey))
			{
				try
				{
					// The expiry values are the two-digit month and four-digit year strings from
					// the pickers. Convert.ToInt32 turns "07" into 7, and a null value becomes 0.
					stripeToken = _stripeService.CreateToken(CardNumber,
													 Convert.ToInt32(ExpiryMonthValue),
													 Convert.ToInt32(ExpiryYearValue),
													 SecurityNumber,
													 stripePublishableApiKey,
													 ref hasError);

					if (!string.IsNullOrEmpty(stripeToken))
					{
						RegisterInfo.CardToken = stripeToken;
					}
				}
				catch (Exception exc)
				{
					Loading = false;

					if (exc.Message.Contains(AppResources.CardNumberExMessage))
					{
						DisplayAlertRequest?.Invoke(this, AppResources.InvalidCardNumber);
					}
					else if (exc.Message.Contains(AppResources.CVVExceptionMessage))
					{
						DisplayAlertRequest?.Invoke(this, AppResources.IncorrectCVV);
					}
					else
					{
						DisplayAlertRequest?.Invoke(this, exc.Message);
					}
				}
			}

			return stripeToken;
		}

		/// <summary>
		/// Runs two server calls in order: first add the card and create the organisation, then
		/// create its subscription using the first call's response. If the first returns null or
		/// the second reports failure, the current page is popped. Exceptions go to
		/// RegisterOrganisationExceptions, and the response from the first call is returned either
		/// way.
		/// </summary>
		private async Task<RegisterOrganisationResponse> AddCardCreateOrganisation(string stripeToken)
		{
			RegisterOrganisationResponse response = new RegisterOrganisationResponse();

			if (!string.IsNullOrEmpty(stripeToken))
			{
				try
				{
					RegisterInfo.CardToken = stripeToken;

					response = await _organisationService.AddCardAndCreateOrganisation(RegisterInfo);

					if (response != null)
					{
						var subscriptionCreated = await _organisationService.CreateOrganisationSubscription(RegisterInfo, response);

						if (!subscriptionCreated)
						{
							await this.PopPageAsync(true);
						}
					}
					else
					{
						await this.PopPageAsync(true);
					}
				}
				catch (Exception exc)
				{
					await RegisterOrganisationExceptions(exc);
				}
			}

			return response;
		}

		/// <summary>
		/// Maps server error keys, carried as the exception message, to localised alerts and clears
		/// Loading first. An already-registered device is treated as success: the attempt's device
		/// id is stored and the login page is opened. Unknown messages get the generic creation
		/// error.
		/// </summary>
		private async Task RegisterOrganisationExceptions(Exception ex)
		{
			Loading = false;

			switch (ex.Message)
			{
				case "DeviceRegistration.DeviceAlreadyRegistered":
					DeviceSettings.Instance.DeviceId = RegisterInfo.DeviceId;
					await this.SafeNavigate<LoginPageModel, LoggedOutAppModel>(null);
					break;
				case "Organisation.UrlAlreadyRegistered":
					DisplayAlertRequest?.Invoke(this, AppResources.UrlNotAvailableMsg);
					break;
				case "Organisation.EmailIsBlank":
					DisplayAlertRequest?.Invoke(this, AppResources.AskForEmail);
					break;
				case "Organisation.EmailIsInvalid":
					DisplayAlertRequest?.Invoke(this, AppResources.InvalidEmailMsg);
					break;
				case "Organisation.EmailIsTooLong":
					DisplayAlertRequest?.Invoke(this, AppResources.EmailTooLongMsg);
					break;
				case "Organisation.OrganisationNameIsBlank":
					DisplayAlertRequest?.Invoke(this, AppResources.AskForOrganisationName);
					break;
				case "Organisation.OrganisationNameIsTooLong":
					DisplayAlertRequest?.Invoke(this, AppResources.OrganisationNameTooLongMsg);
					break;
				case "Organisation.ForenameIsBlank":
					DisplayAlertRequest?.Invoke(this, AppResources.AskForForename);
					break;
				case "Organisation.ForenameIsTooLong":
					DisplayAlertRequest?.Invoke(this, AppResources.ForenameTooLongMsg);
					break;
				case "Organisation.SurnameIsBlank":
					DisplayAlertRequest?.Invoke(this, AppResources.AskForSurname);
					break;
				case "Organisation.SurnameIsTooLong":
					DisplayAlertRequest?.Invoke(this, AppResources.SurnameTooLongMsg);
					break;
				case "Organisation.UrlIsBlank":
					DisplayAlertRequest?.Invoke(this, AppResources.AskForCapturePortalUrl);
					break;
				case "Organisation.UrlIsInvalid":
					DisplayAlertRequest?.Invoke(this, AppResources.InvalidCapturePortalUrl);
					break;
				case "Organisation.UrlIsTooLong":
					DisplayAlertRequest?.Invoke(this, AppResources.CapturePortalUrlTooLongMsg);
					break;
				case "User.PasswordIsTooShort":
					DisplayAlertRequest?.Invoke(this, AppResources.PasswordMinLengthError);
					break;
				case "User.PasswordIsNotValid":
					DisplayAlertRequest?.Invoke(this, AppResources.PasswordRuleViolationError);
					break;
				case "Organisation.PostCodeIsInvalid":
					DisplayAlertRequest?.Invoke(this, AppResources.PostCodeIsInvalid);
					break;
				case "Organisation.PaymentProviderAddCardError":
					DisplayAlertRequest?.Invoke(this, AppResources.PaymentInvalidCardError);
					break;
				case "Organisation.AlreadyCreated":
					DisplayAlertRequest?.Invoke(this, AppResources.OrganisationAlreadyCreated);
					break;
				default:
					DisplayAlertRequest?.Invoke(this, AppResources.DefaultCreateOrganisationError);
					break;
			}
		}
		#endregion
	}
}
