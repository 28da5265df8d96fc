/*
 * Page model for a photobook order summary screen: it lists the order's photobooks, shows its
 * prices and shipping address, and pays for it. Init loads the photobooks and labels each with the
 * names of enabled, non-deleted members from the app state. It then chooses a payment card if none
 * was passed in, and loads the order for prices, address and market. PayCommand reads the card id
 * and market that Init leaves in its fields, so paying depends on Init having completed first. It
 * finalises the order, confirms the payment with Stripe, and either opens an authorisation page or
 * reports the result. Failures are not shown directly; they go out as messages through
 * DisplayAlertRequest.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Capture.Mobile.Common;
using Capture.Mobile.Resx;
using Capture.Mobile.Services;
using Capture.Mobile.Shared;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.ViewModels;
using WELVOTO.Mobile.Core.DependencyServices;
using WELVOTO.Mobile.Core.Models;
using Xamarin.Forms;
using Xamvvm;
using AddressDetails = Capture.Mobile.Shared.ReadModels.AddressDetails;

namespace Capture.Mobile.Views.PhotoBook
{
    public class OrderSummaryModel : CaptureBasePageModel
    {
        /// <summary>
        /// Passed to every order, photobook and finalise call; the constructor sets it and nothing
        /// changes it afterwards.
        /// </summary>
        private Guid _orderId;
        /// <summary>
        /// May arrive null or empty. Init then fills it from the organisation's stored card, and
        /// PayCommand refuses to pay while it is still empty.
        /// </summary>
        private string _paymentMethodId;
        private readonly IOrderService _orderService;
        private readonly IPhotoBookService _photoBookService;
        private readonly IUserService _userService;
        private readonly OrganisationService _organisationService;
        private readonly ConfigService _configService;
        /// <summary>
        /// Resolved through Xamarin DependencyService, so the platform project supplies the
        /// implementation that talks to Stripe.
        /// </summary>
        private readonly ISCAStripeHelper _stripeService;

        /// <summary>
        /// Carries a message text for the view to display. Because it is invoked with ?., a message
        /// raised while nobody is subscribed is simply lost.
        /// </summary>
        public event EventHandler<string> DisplayAlertRequest;

        /// <summary>
        /// Every setter below returns early on an equal value, so PropertyChanged is raised only on
        /// a real change. FullName compares with ordinal string equality.
        /// </summary>
        private decimal _amount;
        public decimal Amount
        {
            get => _amount;
            set
            {
                if (Equals(_amount, value))
                {
                    return;
                }
                _amount = value;
                OnPropertyChanged();
            }
        }

        private decimal _deliveryFee;
        public decimal DeliveryFee
        {
            get => _deliveryFee;
            set
            {
                if (Equals(_deliveryFee, value))
                {
                    return;
                }
                _deliveryFee = value;
                OnPropertyChanged();
            }
        }

        private decimal _subTotal;
        public decimal SubTotal
        {
            get => _subTotal;
            set
            {
                if (Equals(_subTotal, value))
                {
                    return;
                }
                _subTotal = value;
                OnPropertyChanged();
            }
        }

        private decimal _vat;
        public decimal Vat
        {
            get => _vat;
            set
            {
                if (Equals(_vat, value))
                {
                    return;
                }
                _vat = value;
                OnPropertyChanged();
            }
        }

        private decimal _total;
        public decimal Total
        {
            get => _total;
            set
            {
                if (Equals(_total, value))
                {
                    return;
                }
                _total = value;
                OnPropertyChanged();
            }
        }

        private AddressDetails _shippingAddress;
        public AddressDetails ShippingAddress
        {
            get => _shippingAddress;
            set
            {
                if (Equals(_shippingAddress, value))
                {
                    return;
                }
                _shippingAddress = value;
                OnPropertyChanged();
            }
        }

        private string _fullName;
        public string FullName
        {
            get => _fullName;
            set
            {
                if (String.Equals(_fullName, value, StringComparison.Ordinal))
                {
                    return;
                }
                _fullName = value;
                OnPropertyChanged();
            }
        }

        private long _vatPercentage;
        public long VatPercentage
        {
            get => _vatPercentage;
            set
            {
                if (_vatPercentage == value)
                {
                    return;
                }
                _vatPercentage = value;
                OnPropertyChanged();
            }
        }

        private ObservableCollection<PhotoBookDetails> _orderSummaryList;
        public ObservableCollection<PhotoBookDetails> OrderSummaryList
        {
            get => _orderSummaryList;
            set
            {
                if (Equals(_orderSummaryList, value))
                {
                    return;
                }
                _orderSummaryList = value;
                OnPropertyChanged();
            }
        }
        
        private PhotoBooksOrderSummary _orderSummaryDetail;
        public PhotoBooksOrderSummary OrderSummaryDetail
        {
            get => _orderSummaryDetail;
            set
            {
                if (Equals(_orderSummaryDetail, value))
                {
                    return;
                }
                _orderSummaryDetail = value;
                OnPropertyChanged();
            }
        }

        private bool _loading;
        public bool Loading
        {
            get => _loading;
            set
            {
                if (_loading == value)
                {
                    return;
                }
                _loading = value;
                OnPropertyChanged();
            }
        }

        private bool _showLoading;
        public bool ShowLoading
        {
            get => _showLoading;
            set
            {
                if (_showLoading == value)
                {
                    return;
                }
                _showLoading = value;
                OnPropertyChanged();
            }
        }

        private ICommand _photobooksCommand;

        public ICommand PhotobooksCommand
        {
            get => _photobooksCommand;
            set
            {
                if (Equals(_photobooksCommand, value))
                {
                    return;
                }
                _photobooksCommand = value;
                OnPropertyChanged();
            }
        }
        
        private ICommand _payCommand;
        public ICommand PayCommand
        {
            get => _payCommand;
            set
            {
                if (Equals(_payCommand, value))
                {
                    return;
                }
                _payCommand = value;
                OnPropertyChanged();
            }
        }
        
        private bool _isPayCommandVisible;

        public bool IsPayCommandVisible
        {
            get => _isPayCommandVisible;
            set
            {
                if (_isPayCommandVisible == value)
                {
                    return;
                }
                _isPayCommandVisible = value;
                OnPropertyChanged();
            }
        }
        
        private bool _showLoadingPayment;

        public bool ShowLoadingPayment
        {
            get => _showLoadingPayment;
            set
            {
                if (_showLoadingPayment == value)
                {
                    return;
                }
                _showLoadingPayment = value;
                OnPropertyChanged();
            }
        }
        
        /// <summary>
        /// An out-of-range enum value that stands for "no market yet". It stays in place unless
        /// Init matches the shipping country, and in that case this value is what
        /// GetStripeApiPublicKey receives.
        /// </summary>
        Market _selectedMarket = (Market)(-1);

        public OrderSummaryModel(Guid orderId, string paymentMethodId)
        {
            _orderId = orderId;
            _paymentMethodId = paymentMethodId;
            _orderService = new OrderService();
            _photoBookService = new PhotoBookService();
            _userService = new UserService();
            _organisationService = new OrganisationService();
            _configService = new ConfigService();
            _stripeService = DependencyService.Get<ISCAStripeHelper>();
            OrderSummaryList = new ObservableCollection<PhotoBookDetails>();
            // Pay starts visible and Loading starts true; Init revises both once the order is
            // known.
            IsPayCommandVisible = true;
            Loading = true;

            PhotobooksCommand = new BaseCommand(p =>
            {
                // Returns to the previous page. The pop is posted to the main thread because
                // navigation must run there.
                Device.BeginInvokeOnMainThread(async () => await this.PopPageAsync());
            });

            PayCommand = new BaseCommand(async param =>
            {
                ShowLoadingPayment = true;
                // Only a logged-in user whose summary has an organisation may pay. A user without
                // one, or a No answer to the dialog, ends quietly with no alert and only the
                // spinner reset.
                var user = await _userService.GetUserSummary(CaptureSettings.Instance.LoggedInUser.UserId);
                if (user != null && user.OrganisationId != Guid.Empty && 
                    await ((Page)this.GetCurrentPage()).DisplayAlert(AppResources.YesToConfirm, AppResources.OrderConfrimation, AppResources.YesButton, AppResources.NoButton))
                {
                    // The order is finalised on the server before any charge is made. The returned
                    // intent supplies the Id, ClientSecret and ReturnUrl that Stripe needs.
                    var paymentIntent = await _orderService.FinaliseOrder(_orderId, "New Photobook Order");
                    if (paymentIntent != null)
                    {
                        // The public key is looked up per market, so the market Init took from the
                        // shipping country decides which Stripe account is used.
                        var stripePublicKey = await _configService.GetStripeApiPublicKey(_selectedMarket);
                        if (!String.IsNullOrEmpty(stripePublicKey) && !String.IsNullOrEmpty(_paymentMethodId))
                        {
                            WELVOTO.Mobile.Core.Models.PaymentIntentNextAction confirmPayment;
                            try
                            {
                                confirmPayment = await _stripeService.ConfirmPayment(stripePublicKey, paymentIntent.Id, paymentIntent.ClientSecret, _paymentMethodId, false, paymentIntent.ReturnUrl);
                            }
                            catch (Exception ex)
                            {
                                // A declined card throws: its error is shown and Pay stays for another try.
                                DisplayAlertRequest?.Invoke(this, ex.Message);
                                ShowLoadingPayment = false;
                                return;
                            }

                            // A confirmation with no redirect means the payment is done. Pay is
                            // then hidden so the same order cannot be submitted a second time from
                            // this screen. No confirmation at all is a failed payment.
                            if(confirmPayment != null && !String.IsNullOrEmpty(confirmPayment.RedirectToUrl))
                            {
                                // A confirmation with a redirect URL needs a further step from the
                                // customer. That URL goes to the authorisation page together with
                                // the constructor's orderId, which is the same id as _orderId.
                                await SafeNavigate<PaymentAuthorisationModel>(new PaymentAuthorisationModel("Authorisation", confirmPayment.RedirectToUrl, orderId));
                            }
                            else if (confirmPayment != null)
                            {
                                DisplayAlertRequest?.Invoke(this, "Payment successful for order.");
                                Device.BeginInvokeOnMainThread(() => IsPayCommandVisible = false);
                            }
                            else
                            {
                                DisplayAlertRequest?.Invoke(this, "Payment failed for order.");
                            }
                        }
                        else
                        {
                            // Reached when no public key came back for the market or when no card
                            // id is available.
                            DisplayAlertRequest?.Invoke(this, "Payment failed for order.");
                        }
                        paymentIntent = null;
                    }
                    else
                    {
                        DisplayAlertRequest?.Invoke(this, "Payment failed for order.");
                    }
                }
                // Reached on every path that returns normally, including a declined confirmation
                // and a failed payment. An exception thrown above, other than the card's, skips it
                // and leaves the spinner showing.
                ShowLoadingPayment = false;
            });
        }

        /// <summary>
        /// Does nothing when there is no running App. A missing App.State is reported with the
        /// ErrorPhotobook message.
        /// </summary>
        internal override async Task Init()
        {
            if (App.Current != null)
            {
                var appState = App.State;
                if (appState != null)
                {
                    Loading = false;
                    var photobooks = new List<PhotoBookDetail>();
                    // Only enabled, non-deleted members can supply names for a photobook.
                    var memberSummaries = new List<MemberSummary>(appState.MemberSummaries.Where(m => m.IsEnabled && !m.IsDeleted).ToList());

                    // First, get the order's photobooks
                    photobooks = await _photoBookService.ListOrderPhotoBooks(_orderId);

                    // Then Map Photobook List
                    var photoBookOrderSummaries = new List<PhotoBookDetails>();

                    // An order with no photobooks stops here, leaving OrderSummaryList empty and
                    // the prices unset.
                    if(photobooks != null && photobooks.Count > 0)
                    {
                        foreach (var photoBook in photobooks)
                        {
                            // A single photobook without member ids, or an empty member list,
                            // aborts the whole load. The list is only assigned after this loop, so
                            // nothing is shown.
                            if(memberSummaries != null && memberSummaries.Count > 0 && photoBook.MemberIds != null && photoBook.MemberIds.Count > 0)
                            {
                                // Names appear in the order of the member summaries, not of
                                // MemberIds, and ids with no matching enabled member are dropped.
                                // For example, two matching members named A and B give "A, B".
                                var members = string.Join(", ", memberSummaries.Where(m => photoBook.MemberIds.Contains(m.Id)).Select(x => x.FullName).ToList());

                                // The price column is the book price plus the extra-pages price.
                                // For example, 20 plus 5 gives 25.
                                photoBookOrderSummaries.Add(new PhotoBookDetails(photoBook.Id, photoBook.Title, members, photoBook.DateFrom, photoBook.DateTo, photoBook.PdfPageCount, (photoBook.BookPrice + photoBook.ExtraPagesPrice), photoBook.DateCreated, photoBook.BookPrice, photoBook.ExtraPagesPrice, Vat, photoBook.PreviewImageArtifacts));
                            }
                            else
                            {
                                DisplayAlertRequest?.Invoke(this, AppResources.NoMembers);
                                ShowLoading = false;
                                return;
                            }
                        }
                    }
                    else
                    {
                        DisplayAlertRequest?.Invoke(this, AppResources.NoPhotoBooks);
                        return;
                    }

                    // Get correct Pament Card
                    if (string.IsNullOrEmpty(_paymentMethodId))
                    {
                        // Without a card passed in, the organisation's stored SCA card is used. If
                        // that also yields nothing, the id stays null, which hides Pay below and
                        // would fail the payment path.
                        var paymentMethod = await _organisationService.GetPaymentProviderPaymentCardSca();
                        _paymentMethodId = paymentMethod?.Id;
                    }
                    
                    // Swapping in a new collection raises a single PropertyChanged instead of one
                    // notification per item.
                    OrderSummaryList = new ObservableCollection<PhotoBookDetails>(photoBookOrderSummaries);

                    // Then Overall Order from Details
                    var orderSummary = await _orderService.GetOrder(_orderId);
                    if(orderSummary != null)
                    {
                        // Pay is only offered for a started order with a payment card
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // Pay stays visible only for an order still in the Created status that
                            // has a card. The assignment is posted to the main thread because the
                            // view binds to it.
                            IsPayCommandVisible = !String.IsNullOrEmpty(_paymentMethodId) && orderSummary.OrderStatus == OrderStatus.Created;
                        });

                        // Price
                        Amount = orderSummary.PriceExcludingVat;
                        DeliveryFee = orderSummary.DeliveryFee;
                        // SubTotal is rebuilt from the listed photobook prices plus delivery;
                        // PriceExcludingVat feeds Amount only. For example, books at 20+5 and 10+0
                        // with a delivery fee of 4 give 39.
                        SubTotal = DeliveryFee + photobooks.Sum(x => x.BookPrice + x.ExtraPagesPrice);
                        Vat = orderSummary.Vat;
                        // The VAT rate is derived from the amounts and rounded down. For example,
                        // VAT 7.50 on a SubTotal of 37.50 gives 750 / 37.5 = 20. A SubTotal of
                        // zero throws, because decimal division by zero raises
                        // DivideByZeroException.
                        VatPercentage = Convert.ToInt64(Math.Floor(Convert.ToDouble(orderSummary.Vat * 100 / SubTotal)));
                        Total = SubTotal + Vat;

                        if(orderSummary.AddressDetails != null)
                        {
                            ShippingAddress = orderSummary.AddressDetails;
                            FullName = ShippingAddress.FirstName + " " + ShippingAddress.LastName;
                            // The country is matched by exact name against the shipping address.
                            // When no country matches, _selectedMarket keeps its earlier value.
                            var countryDetails = Capture.Mobile.Shared.Constants.Countries.Get().FirstOrDefault(c => c.Name == ShippingAddress?.AddressCountry);
                            _selectedMarket = countryDetails?.Market ?? _selectedMarket;
                        }
                    }
                    else
                    {
                        DisplayAlertRequest?.Invoke(this, AppResources.GetOrderError);
                        return;
                    }
                }
                else
                {
                    DisplayAlertRequest?.Invoke(this, AppResources.ErrorPhotobook);
                }
            }
        }
    }
}
