/*
 * Runs a two-stage checkout screen for photo books. The first stage collects a delivery address,
 * creates the order and attaches the address to it. The second stage collects card details and
 * turns them into a payment method. Init fills the expiry pickers and wires all commands, while
 * the bound view reads the properties and listens to DisplayAlertRequest for error text.
 * NextCommand either offers a saved card or swaps IsCreateOrder/IsPayment to show the card stage.
 * PaymentCommand validates the card, creates a payment method with the selected market's public
 * key, registers it and then calls PayforOrder, which navigates to the order summary using the
 * shared _orderId.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Capture.Mobile.Common;
using Capture.Mobile.Resx;
using Capture.Mobile.Services;
using Capture.Mobile.Services.LocalModels;
using Capture.Mobile.Shared.Constants;
using Capture.Mobile.ViewModels;
using WELVOTO.Mobile.Core.DependencyServices;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamvvm;

namespace Capture.Mobile.Views.PhotoBook
{
    public class CreateOrderModel : CaptureBasePageModel
    {
        /// <summary>
        /// Photo books the order is created for; they are handed unchanged to CreateNewOrder each
        /// time NextCommand creates an order.
        /// </summary>
        private readonly List<Guid> _photoBookIds;
        private readonly IOrderService _orderService;
        private readonly IOrganisationService _organisationService;
        private readonly IUserService _userService;
        private readonly ConfigService _configService;
        /// <summary>
        /// Snapshot copied from Address when NextCommand runs; this copy is what gets validated and
        /// sent to AddAddressForOrder, so later edits to Address do not reach the order.
        /// </summary>
        private CreateAddress _addressDetails;
        /// <summary>
        /// Bound form model, edited by the view and by CountrySelectedCommand, which writes the
        /// country code and display name into it.
        /// </summary>
        private AddressDetails? _address;
        /// <summary>
        /// Set to a new Guid each time NextCommand passes address validation; PayforOrder passes
        /// the latest value to the summary page.
        /// </summary>
        private Guid _orderId;
        private ICommand? _nextCommand;
        private bool _isLoading;
        /// <summary>
        /// Resolved from DependencyService again on every GetPaymentMethod call, so it is null
        /// until the first payment attempt.
        /// </summary>
        private WELVOTO.Mobile.Core.DependencyServices.ISCAStripeHelper? _stripeService;

        public AddressDetails? Address
        {
            get
            {
                return _address;
            }
            set
            {
                if (object.Equals(_address, value))
                {
                    return;
                }
                this._address = value;
                OnPropertyChanged("Address");
            }
        }

        public bool ShowLoading
        {
            get
            {
                return _isLoading;
            }

            set
            {
                if (_isLoading == value)
                {
                    return;
                }
                this._isLoading = value;
                OnPropertyChanged("ShowLoading");
            }
        }

        /// <summary>
        /// Carries user-facing error text for validation failures and caught exceptions; the view
        /// is expected to show it, since this model only shows the saved-card prompt itself.
        /// </summary>
        public event EventHandler<string> DisplayAlertRequest;

        public ICommand? NextCommand
        {
            get
            {
                return _nextCommand;
            }

            set
            {
                if (object.Equals(_nextCommand, value))
                {
                    return;
                }
                this._nextCommand = value;
                OnPropertyChanged("NextCommand");
            }
        }

        private ICommand? _countrySelected;

        public ICommand? CountrySelectedCommand
        {
            get
            {
                return _countrySelected;
            }

            set
            {
                if (object.Equals(_countrySelected, value))
                {
                    return;
                }
                this._countrySelected = value;
                OnPropertyChanged("CountrySelectedCommand");
            }
        }

        private int _selectedCountryIndex;
        public int SelectedCountryIndex
        {
            get
            {
                return _selectedCountryIndex;
            }
            set
            {
                if (_selectedCountryIndex == value)
                {
                    return;
                }
                _selectedCountryIndex = value;
                OnPropertyChanged(nameof(SelectedCountryIndex));
            }
        }

        private string? _cardNumber;
        public string? CardNumber
        {
            get
            {
                return _cardNumber;
            }
            set
            {
                // The comparison ignores case, so assigning a value that differs only in letter
                // case raises no notification and keeps the old string; the other string
                // properties below use the same check.
                if (String.Equals(_cardNumber, value, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
                _cardNumber = value;
                OnPropertyChanged(nameof(CardNumber));
            }
        }

        private string? _securityNumber;
        public string? SecurityNumber
        {
            get
            {
                return _securityNumber;
            }
            set
            {
                if (String.Equals(_securityNumber, value, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
                _securityNumber = value;
                OnPropertyChanged(nameof(SecurityNumber));
            }
        }

        private string? _expiryMonth;
        public string? ExpiryMonthValue
        {
            get
            {
                return _expiryMonth;
            }
            set
            {
                if (String.Equals(_expiryMonth, value, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
                _expiryMonth = value;
                OnPropertyChanged(nameof(ExpiryMonthValue));
            }
        }

        private string? _expiryYear;
        public string? ExpiryYearValue
        {
            get
            {
                return _expiryYear;
            }
            set
            {
                if (String.Equals(_expiryYear, value, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
                _expiryYear = value;
                OnPropertyChanged(nameof(ExpiryYearValue));
            }
        }

        private string? _postCode;
        public string? PostCode
        {
            get
            {
                return _postCode;
            }
            set
            {
                if (String.Equals(_postCode, value, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
                _postCode = value;
                OnPropertyChanged(nameof(PostCode));
            }
        }

        private ICommand? _monthSelected;
        public ICommand? MonthSelectedCommand
        {
            get
            {
                return _monthSelected;
            }
            set
            {
                if (object.Equals(_monthSelected, value))
                {
                    return;
                }
                _monthSelected = value;
                OnPropertyChanged("MonthSelectedCommand");
            }
        }

        private ICommand? _yearSelected;
        public ICommand? YearSelectedCommand
        {
            get
            {
                return _yearSelected;
            }
            set
            {
                if (object.Equals(_yearSelected, value))
                {
                    return;
                }
                _yearSelected = value;
                OnPropertyChanged("YearSelectedCommand");
            }
        }

        private ICommand? _paymentCommand;
        public ICommand? PaymentCommand
        {
            get
            {
                return _paymentCommand;
            }
            set
            {
                if (object.Equals(_paymentCommand, value))
                {
                    return;
                }
                _paymentCommand = value;
                OnPropertyChanged("PaymentCommand");
            }
        }

        private ObservableCollection<string>? _ExpiryMonth;
        public ObservableCollection<string>? ExpiryMonth
        {
            get
            {
                return _ExpiryMonth;
            }
            set
            {
                if (object.Equals(_ExpiryMonth, value))
                {
                    return;
                }
                _ExpiryMonth = value;
                OnPropertyChanged("ExpiryMonth");
            }
        }

        private ObservableCollection<string>? _ExpiryYear;
        public ObservableCollection<string>? ExpiryYear
        {
            get
            {
                return _ExpiryYear;
            }
            set
            {
                if (object.Equals(_ExpiryYear, value))
                {
                    return;
                }
                _ExpiryYear = value;
                OnPropertyChanged("ExpiryYear");
            }
        }

        private bool _isPayment;
        /// <summary>
        /// In the shown code IsPayment and IsCreateOrder are always set as an opposite pair, so the
        /// view can use them to show one stage at a time.
        /// </summary>
        public bool IsPayment
        {
            get { return _isPayment; }
            set
            {
                if (_isPayment == value) return;
                _isPayment = value;
                OnPropertyChanged(nameof(IsPayment));
            }
        }

        private bool _isCreateOrder;
        public bool IsCreateOrder
        {
            get { return _isCreateOrder; }
            set
            {
                if (_isCreateOrder == value) return;
                _isCreateOrder = value;
                OnPropertyChanged(nameof(IsCreateOrder));
            }
        }

        private ObservableCollection<string>? _countrySelectOptions;
        public ObservableCollection<string>? CountrySelectOptions
        {
            get => _countrySelectOptions;
            set
            {
                if (Object.Equals(_countrySelectOptions, value))
                {
                    return;
                }
                _countrySelectOptions = value;
                OnPropertyChanged("CountrySelectOptions");
            }
        }
        /// <summary>
        /// Market of the chosen country, None until CountrySelectedCommand runs; GetPaymentMethod
        /// casts it back to the shared enum to look up the public key.
        /// </summary>
        WELVOTO.Mobile.Models.Constants.Market _marketselected = WELVOTO.Mobile.Models.Constants.Market.None;
        /// <summary>
        /// The country list is filled here, before Init, and Address starts as an empty object so
        /// the form has something to bind to and CountrySelectedCommand can write into it.
        /// </summary>
        public CreateOrderModel(List<Guid> photoBookIds)
        {
            _photoBookIds = photoBookIds;

            _addressDetails = new CreateAddress();
            _orderService = new OrderService();
            _userService = new UserService();
            _configService = new ConfigService();
            CountrySelectOptions = new ObservableCollection<string>(GetCountryNames());
            _organisationService = new OrganisationService();
            Address = new AddressDetails();
        }

        /// <summary>
        /// The pickers are filled only when the app and its State exist, and only if they are still
        /// empty, so calling Init again keeps the existing lists, whereas the commands are
        /// recreated on every call.
        /// </summary>
        internal override async Task Init()
        {
            if (((App?)Xamarin.Forms.Application.Current != null) && App.State != null)
            {
                IsCreateOrder = true;
                IsPayment = false;
                if (ExpiryMonth == null || ExpiryMonth.Count == 0)
                {
                    ExpiryMonth = new ObservableCollection<string>(DisplayMonth());
                }

                if (ExpiryYear == null || ExpiryYear.Count == 0)
                {
                    ExpiryYear = new ObservableCollection<string>(DisplayYear());

                }
            }
            // Address stage: snapshot and validate the address, create the order, attach the
            // address, then either reuse a saved card or switch to card entry.
            NextCommand = new Command(async x =>
            {
                ShowLoading = true;
                // With a null Address nothing is sent and only the final ShowLoading reset runs.
                if (Address != null)
                {
                    _addressDetails = new CreateAddress()
                    {
                        FirstName = Address.FirstName,
                        LastName = Address.LastName,
                        AddressLine1 = Address.AddressLine1,
                        AddressLine2 = Address.AddressLine2,
                        AddressPostalCode = Address.AddressPostalCode,
                        AddressCity = Address.AddressCity,
                        AddressState = Address.AddressState,
                        AddressCountry = Address.AddressCountry,
                        AddressCountryCode = Address.AddressCountryCode
                    };

                    // An empty message means every required field is present; otherwise the joined
                    // message is shown and no order is created.
                    string validationAddressMessage = this.ValidateAddress(_addressDetails);
                    if (!string.IsNullOrEmpty(validationAddressMessage))
                    {
                        DisplayAlertRequest?.Invoke(this, validationAddressMessage);
                        this.ShowLoading = false;
                        return;
                    }
                    var propType = Shared.Enums.ProductType.PhotoBook;
                    // A new id is made per attempt, so retrying after a failed AddAddressForOrder
                    // creates a second order under a different id.
                    _orderId = Guid.NewGuid();
                    var newOrder = new Capture.Mobile.Services.LocalModels.PhotoBook.CreateNewOrder
                    (
                        _orderId,
                        propType, _photoBookIds
                    );

                    // A failed CreateOrder stops here; no address is attached and the form stays
                    // on the address stage.
                    if (await _orderService.CreateOrder(newOrder))
                    {
                        try
                        {
                            bool addAddress = await _orderService.AddAddressForOrder(_orderId, _addressDetails);
                            if (!addAddress) //error here stop route
                            {
                                this.DisplayAlertRequest?.Invoke(this, Resx.AppResources.AddaddressFailed);
                                this.ShowLoading = false;
                                return;
                            }
                            // A saved card counts only when it has a non-empty Id; any other
                            // result sends the user to card entry.
                            var responsePaymentCard = await this._organisationService.GetPaymentProviderPaymentCardSca();

                            if (responsePaymentCard != null && !string.IsNullOrEmpty(responsePaymentCard.Id))
                            {
                                // The spinner is cleared before the prompt, because the command
                                // then waits for the user's answer.
                                ShowLoading = false;
                                // The current page is cast to CreateOrder to show the prompt, so
                                // this command assumes it runs while that page is on top.
                                bool useExistingCard = await ((CreateOrder)this.GetCurrentPage()).DisplayAlert("Use existing card?", $"{Resx.AppResources.VerifytoUseExistingCard} card ending {responsePaymentCard.Description} ?", Resx.AppResources.YesButton, Resx.AppResources.NoButton);
                                if (useExistingCard)
                                {
                                    // The saved card's Id is used directly as the payment method
                                    // id, skipping card entry and SetPaymentProviderPaymentMethod.
                                    await PayforOrder(responsePaymentCard.Id);
                                }
                                else
                                {
                                    // Declining the saved card switches the view to the card-entry
                                    // stage of the same order.
                                    IsPayment = true;
                                    IsCreateOrder = false;
                                }
                            }
                            else
                            {
                                IsPayment = true;
                                IsCreateOrder = false;
                                ShowLoading = false;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Exceptions from attaching the address, looking up the card or
                            // showing the prompt end here as an alert; the order already created
                            // is kept.
                            DisplayAlertRequest?.Invoke(this, ex.Message);
                            ShowLoading = false;
                        }
                    }
                    else
                    {
                        this.DisplayAlertRequest?.Invoke(this, Resx.AppResources.Createorderfailed);
                        this.ShowLoading = false;
                        return;
                    }
                }
                // Reached by every path that did not return early, including a null Address.
                ShowLoading = false;

            });

            // The selected name is matched against Countries.Get() by Name or by its localized name. If nothing matches,
            // the country code becomes null and the market falls back to NONE, while the display
            // name is still stored.
            CountrySelectedCommand = new BaseCommand((param) =>
            {
                var countryName = param.ToString();
                var country = Capture.Mobile.Shared.Constants.Countries.Get().FirstOrDefault(c => c.Name == countryName || AppResources.ResourceManager.GetString(c.Name) == countryName);
                this.Address!.AddressCountryCode = country?.Code;
                this.Address.AddressCountry = countryName;
                // The value is converted between the shared Market enum and the WELVOTO Market enum by
                // cast, so both enums must keep matching underlying values.
                _marketselected = (WELVOTO.Mobile.Models.Constants.Market)(country?.Market ?? Capture.Mobile.Shared.Enums.Market.None);

            });
            // The picked month and year are stored as strings such as "03"; GetPaymentMethod later
            // converts them to integers.
            MonthSelectedCommand = new BaseCommand((param) =>
            {
                ExpiryMonthValue = param.ToString();
            });
            YearSelectedCommand = new BaseCommand((param) =>
            {
                ExpiryYearValue = param.ToString();
            });
            // Card stage: validate the entered fields, create a payment method from them, register
            // it with the organisation, then go to the summary.
            PaymentCommand = new BaseCommand(async (param) =>
            {
                ShowLoading = true;
                string validationAddressMessage = ValidateCard();
                if (!string.IsNullOrEmpty(validationAddressMessage))
                {
                    DisplayAlertRequest?.Invoke(this, validationAddressMessage);
                    this.ShowLoading = false;
                    return;
                }
                // An empty id comes back when the market has no public key, when creation threw
                // (the alert is already raised inside GetPaymentMethod) or when the provider
                // returned no id.
                string paymentMethodId = await GetPaymentMethod();

                if (!string.IsNullOrEmpty(paymentMethodId))
                {
                    // The new method is registered before navigating, and the summary page
                    // receives the same id.
                    bool bSetPayment = await this._organisationService.SetPaymentProviderPaymentMethod(paymentMethodId);
                    if (bSetPayment)
                    {
                        // PayforOrder clears ShowLoading itself on every path.
                        await PayforOrder(paymentMethodId); // navigate to cost page
                    }
                    else
                    {
                        this.DisplayAlertRequest?.Invoke(this, "There is an error with adding your card. Please try again.");
                        this.ShowLoading = false;
                    }
                }
                else
                {
                    // No alert here, because any message was already raised inside
                    // GetPaymentMethod.
                    this.ShowLoading = false;
                }
            });
            await base.Init();
        }

        /// <summary>
        /// Each country's Name is used as a resource key; when the key has no non-empty text, the
        /// raw Name is shown instead. The order follows Countries.Get(), and CountrySelectedCommand
        /// matches either form back to a country.
        /// </summary>
        private List<string> GetCountryNames()
        {
            var countryNames = new List<string>();
            var countries = Capture.Mobile.Shared.Constants.Countries.Get();
            foreach (var country in countries)
            {
                var resName = AppResources.ResourceManager.GetString(country.Name);
                countryNames.Add(!String.IsNullOrEmpty(resName) ? resName : country.Name);
            }
            return countryNames;
        }

        /// <summary>
        /// In .NET, MonthNames has 13 entries, the last one empty for 13-month calendars, so
        /// looping from 1 to Length−1 yields 12 values; "{0:0#}" pads them to two digits, for
        /// example 3 becomes "03" and 12 stays "12".
        /// </summary>
        private List<string> DisplayMonth()
        {
            List<string> month = new List<string>();
            string[] monthName = DateTimeFormatInfo.CurrentInfo.MonthNames;

            for (int i = 1; i < monthName.Length; i++)
            {
                month.Add(String.Format("{0:0#}", i));

            }
            return month;
        }

        /// <summary>
        /// Lists the current year and the next twelve as strings, so a current year Y gives Y
        /// through Y+12, 13 entries.
        /// </summary>
        private List<string> DisplayYear()
        {
            List<string> year = new List<string>();
            int iCurrYear = DateTime.Now.Year;
            while (iCurrYear <= DateTime.Now.Year + 12)
            {
                year.Add(iCurrYear.ToString());
                iCurrYear++;
            }
            return year;
        }

        /// <summary>
        /// Each missing field adds its message on a new line, checked in a fixed order; when the
        /// first name is present but a later field is empty, the result starts with a line break.
        /// An empty string means the address passed.
        /// </summary>
        private string ValidateAddress(CreateAddress addressDetails)
        {
            string sValidationMessage = String.Empty;
            if (String.IsNullOrEmpty(addressDetails.FirstName))
            {
                sValidationMessage = AppResources.AskForForename;
            }
            if (String.IsNullOrEmpty(addressDetails.LastName))
            {
                sValidationMessage = $"{sValidationMessage}{Environment.NewLine}{AppResources.AskForSurname}";
            }
            if (String.IsNullOrEmpty(addressDetails.AddressLine1))
            {
                sValidationMessage = $"{sValidationMessage}{Environment.NewLine}{AppResources.AskForAddressLine1}";
            }
            if (String.IsNullOrEmpty(addressDetails.AddressPostalCode))
            {
                sValidationMessage = $"{sValidationMessage}{Environment.NewLine}{AppResources.AskForPostCode}";
            }
            if (String.IsNullOrEmpty(addressDetails.AddressCity))
            {
                sValidationMessage = $"{sValidationMessage}{Environment.NewLine}{AppResources.AskForCity}";
            }
            if (String.IsNullOrEmpty(addressDetails.AddressState))
            {
                sValidationMessage = $"{sValidationMessage}{Environment.NewLine}{AppResources.AskForState}";
            }
            if (String.IsNullOrEmpty(Address.AddressCountry))
            {
                sValidationMessage = $"{sValidationMessage}{Environment.NewLine}{AppResources.AskForCountry}";
            }
            return sValidationMessage;
        }

        /// <summary>
        /// Checks only that each card field is non-empty, building the message the same way as
        /// ValidateAddress; bad numbers or codes surface later as provider exceptions in
        /// GetPaymentMethod.
        /// </summary>
        private string ValidateCard()
        {
            string sValidationMessage = String.Empty;
            if (String.IsNullOrEmpty(CardNumber))
            {
                sValidationMessage = AppResources.AskForCardNumber;
            }
            if (String.IsNullOrEmpty(SecurityNumber))
            {
                sValidationMessage = $"{sValidationMessage}{Environment.NewLine}{AppResources.AskForSecurityNumber}";
            }
            if (String.IsNullOrEmpty(ExpiryMonthValue))
            {
                sValidationMessage = $"{sValidationMessage}{Environment.NewLine}{AppResources.AskForExpiryMonth}";
            }
            if (String.IsNullOrEmpty(ExpiryYearValue))
            {
                sValidationMessage = $"{sValidationMessage}{Environment.NewLine}{AppResources.AskForExpiryYear}";
            }
            if (String.IsNullOrEmpty(PostCode))
            {
                sValidationMessage = $"{sValidationMessage}{Environment.NewLine}{AppResources.AskForPostCode}";
            }
            return sValidationMessage;
        }

        /// <summary>
        /// Navigation happens only when the logged-in user's summary has an organisation id;
        /// otherwise an alert is raised. Any exception, including one thrown during navigation, is
        /// turned into an alert and the spinner is cleared.
        /// </summary>
        private async Task PayforOrder(string paymentMethodId)
        {
            try
            {
                this.ShowLoading = true;
                var userSummary = await this._userService.GetUserSummary(CaptureSettings.Instance.LoggedInUser.UserId);
                if (userSummary != null && userSummary.OrganisationId != Guid.Empty)
                {
                    // The summary page receives the order created in NextCommand and the payment
                    // method id, which is either a saved card Id or a newly created one.
                    await this.SafeNavigate<OrderSummaryModel>(new OrderSummaryModel(_orderId, paymentMethodId));
                    this.ShowLoading = false;
                }
                else
                {
                    this.DisplayAlertRequest?.Invoke(this, "Error in SetPaymentProviderPaymentCard");
                    this.ShowLoading = false;
                }
                ShowLoading = false;
            }
            catch (Exception ex)
            {
                DisplayAlertRequest?.Invoke(this, ex.Message);
                ShowLoading = false;
            }
        }

        /// <summary>
        /// Returns the id of a new payment method built from the card fields and the address
        /// snapshot, or an empty string or null when no key exists or creation fails.
        /// </summary>
        private async Task<string> GetPaymentMethod()
        {
            string stripeKey = string.Empty;
            _stripeService = DependencyService.Get<WELVOTO.Mobile.Core.DependencyServices.ISCAStripeHelper>();
            // The key depends on the market chosen with the country, so the country must be
            // selected first for a market-specific key to be used.
            stripeKey = await this._configService.GetStripeApiPublicKey((Capture.Mobile.Shared.Enums.Market)_marketselected);

            string pmId = string.Empty;
            // Without a key, creation is skipped and an empty id is returned without an alert.
            if (!string.IsNullOrEmpty(stripeKey))
            {

                try
                {

                    // The month and year strings are parsed with Convert.ToInt32, so "03" becomes
                    // 3; a non-numeric value throws inside the try and ends up as an alert.
                    var stripePaymentMethod = await this._stripeService.CreatePaymentMethod(stripeKey, CardNumber, Convert.ToInt32(ExpiryMonthValue), Convert.ToInt32(ExpiryYearValue), SecurityNumber, Address.FirstName, Address.LastName, Address.AddressLine1, Address.AddressLine2, Address.AddressCity, PostCode);
                    pmId = stripePaymentMethod?.Id;

                }
                catch (Exception ex)
                {
                    // Provider messages are matched by substring against resource texts and
                    // replaced with friendlier ones; the card-number check runs first, so a
                    // message containing both texts is reported as a card-number error.
                    if (ex.Message.Contains(AppResources.CardNumberExMessage))
                    {
                        DisplayAlertRequest?.Invoke(this, AppResources.InvalidCardNumber);
                    }
                    else if (ex.Message.Contains(AppResources.CVVExceptionMessage))
                    {
                        DisplayAlertRequest?.Invoke(this, AppResources.IncorrectCVV);
                    }

                    else
                    {
                        DisplayAlertRequest?.Invoke(this, ex.Message);
                    }
                }
            }
            return pmId;
        }
    }
}
