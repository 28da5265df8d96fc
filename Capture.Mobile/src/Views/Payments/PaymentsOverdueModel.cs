/*
 * Lists overdue payment requests and lets the user record a manual payment against one of them.
 * Init asks the payment service for the organisation's requests and keeps pending ones that are
 * past due. It names each one after the matching member in app state, sorts them by due date and
 * offers the payment modes. Tapping a row runs RequestSelected, which toggles the selection held
 * in PaymentRequestId, copies that row's details into private fields and repaints every row
 * through SetSelection. CreatePayment uses those fields to confirm with the user and send the
 * payment, then calls Init again to reload. The commands only exist after Init has run.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Capture.Mobile.Common;
using Capture.Mobile.Resx;
using Capture.Mobile.Services;
using Capture.Mobile.Services.LocalModels.Payments;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using WELVOTO.Mobile.Core.Utils;
using Xamarin.Forms;


namespace Capture.Mobile.Views.Payments
{
    public class PaymentsOverdueModel : CaptureBasePageModel
    {
        /// <summary>
        /// One row of the overdue list. It notifies per property, so changing BgColor repaints only
        /// that row.
        /// </summary>
        public class PaymentOverdueSummary : System.ComponentModel.INotifyPropertyChanged
        {
            private Guid _id;
            private string _name;
            private string _type;
            private DateTime _overDue;
            private Guid _personaId;
            private decimal _amount;
            private Color _bgColor;

            public Guid Id
            {
                get { return _id; }
                set
                {
                    if (_id == value)
                    {
                        return;
                    }
                    _id = value;
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(Id)));
                }
            }

            public string Name
            {
                get { return _name; }
                set
                {
                    if (string.Equals(_name, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    _name = value;
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(Name)));
                }
            }

            public string Type
            {
                get { return _type; }
                set
                {
                    if (string.Equals(_type, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    _type = value;
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(Type)));
                }
            }

            public DateTime OverDue
            {
                get { return _overDue; }
                set
                {
                    if (DateTime.Equals(_overDue, value))
                    {
                        return;
                    }
                    _overDue = value;
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(OverDue)));
                }
            }

            public Guid PersonaId
            {
                get { return _personaId; }
                set
                {
                    if (_personaId == value)
                    {
                        return;
                    }
                    _personaId = value;
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(PersonaId)));
                }
            }

            public decimal Amount
            {
                get { return _amount; }
                set
                {
                    if (decimal.Equals(_amount, value))
                    {
                        return;
                    }
                    _amount = value;
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(Amount)));
                }
            }

            public Color BgColor
            {
                get { return _bgColor; }
                set
                {
                    if (_bgColor == value)
                    {
                        return;
                    }
                    _bgColor = value;
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(BgColor)));
                }
            }

            /// <summary>
            /// The setters run during construction, but no handler can be attached yet, so no
            /// events fire. BgColor starts as Transparent, which marks the row as unselected.
            /// </summary>
            public PaymentOverdueSummary(Guid id, string name, string type, DateTime overDue, Guid personaId, decimal amount)
            {
                this.Id = id;
                this.Name = name;
                this.Type = type;
                this.OverDue = overDue;
                this.PersonaId = personaId;
                this.Amount = amount;
                this.BgColor = Color.Transparent;
            }

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// The handler is copied to a local before the null check, so a handler removed between
            /// the check and the call cannot cause a null invocation.
            /// </summary>
            protected void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs eventArgs)
            {
                System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
                handler?.Invoke(this, eventArgs);
            }
        }

        /// <summary>
        /// Created by the constructor and used both to load requests in Init and to send payments
        /// in CreatePayment.
        /// </summary>
        private readonly IPaymentService _paymentService;
        private int _overDue;
        private System.Collections.ObjectModel.ObservableCollection<PaymentOverdueSummary> _paymentSummaryList;
        private string _noPayments;
        private ICommand _showPaymentHistory;
        private bool _loading;

        private bool _isPaymentVisible;
        private ICommand _requestSelected;
        private ICommand _createPayment;

        // Model Ready call back for sending message back to view
        public Command OnModelReady;
        /// <summary>
        /// Id of the currently selected request. Guid.Empty means no row is selected, and
        /// SetSelection compares every row against this value.
        /// </summary>
        private Guid _paymentRequestId;
        private Guid _organisationMemberId;

        private  System.Collections.ObjectModel.ObservableCollection<string> _paymentModeOptions;
        private int _selectedIndex;
        private string _paymentNote;



        public int OverDue
        {
            get { return _overDue; }
            set
            {
                if (_overDue == value)
                {
                    return;
                }
                _overDue = value;
                OnPropertyChanged(nameof(OverDue));
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<PaymentOverdueSummary> PaymentSummaryList
        {
            get { return _paymentSummaryList; }
            set
            {
                if (Equals(_paymentSummaryList, value))
                {
                    return;
                }
                _paymentSummaryList = value;
                OnPropertyChanged(nameof(PaymentSummaryList));
            }
        }

        public string NoPayments
        {
            get { return _noPayments; }
            set
            {
                if (string.Equals(_noPayments, value, StringComparison.Ordinal))
                {
                    return;
                }
                _noPayments = value;
                OnPropertyChanged(nameof(NoPayments));
            }
        }

        public ICommand ShowPaymentHistory
        {
            get { return _showPaymentHistory; }
            private set
            {
                if (Equals(_showPaymentHistory, value))
                {
                    return;
                }
                _showPaymentHistory = value;
                OnPropertyChanged(nameof(ShowPaymentHistory));
            }
        }

        public bool Loading
        {
            get { return _loading; }
            set
            {
                if (_loading == value)
                {
                    return;
                }
                _loading = value;
                OnPropertyChanged(nameof(Loading));
            }
        }
        public bool IsPaymentVisible
        {
            get { return _isPaymentVisible; }
            set {
                if (_isPaymentVisible == value)
                {
                    return;
                }
                _isPaymentVisible = value;
                OnPropertyChanged(nameof(IsPaymentVisible));
            }
        }

        public ICommand RequestSelected
        {
            get { return _requestSelected; }
            set
            {
                if (Equals(_requestSelected, value))
                {
                    return;
                }
                _requestSelected = value;
                OnPropertyChanged(nameof(RequestSelected));
            }
        }

        public ICommand CreatePayment
        {
            get { return _createPayment; }
            set
            {
                if (Equals(_createPayment, value))
                {
                    return;
                }
                _createPayment = value;
                OnPropertyChanged(nameof(CreatePayment));
            }
        }

        public Guid PaymentRequestId
        {
            get { return _paymentRequestId; }
            set
            {
                if (_paymentRequestId == value)
                {
                    return;
                }
                _paymentRequestId = value;
                OnPropertyChanged(nameof(PaymentRequestId));
            }
        }

        /// <summary>
        /// Copied from the selected row's PersonaId and sent as the member id of the manual
        /// payment.
        /// </summary>
        private Guid OrganisationMemberId
        {
            get { return _organisationMemberId; }
            set
            {
                if (_organisationMemberId == value)
                {
                    return;
                }
                _organisationMemberId = value;
                OnPropertyChanged(nameof(OrganisationMemberId));
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<string> PaymentModeOptions
        {
            get { return _paymentModeOptions; }
            set
            {
                if (Equals(_paymentModeOptions, value))
                {
                    return;
                }
                _paymentModeOptions = value;
                OnPropertyChanged(nameof(PaymentModeOptions));
            }
        }

        /// <summary>
        /// Index into PaymentModeOptions. -1 means no mode is chosen yet; Init resets it to -1 and
        /// CreatePayment refuses to continue while it stays -1.
        /// </summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (_selectedIndex == value)
                {
                    return;
                }
                _selectedIndex = value;
                OnPropertyChanged(nameof(SelectedIndex));
            }
        }

        public string PaymentNote
        {
            get { return _paymentNote; }
            set
            {
                if (string.Equals(_paymentNote, value, StringComparison.Ordinal))
                {
                    return;
                }
                _paymentNote = value;
                OnPropertyChanged(nameof(PaymentNote));
            }
        }

        private Guid _unSelectedId;

        /// <summary>
        /// Holds the id of the row that was just deselected, and Guid.Empty otherwise.
        /// RequestSelected and the declined confirmation in CreatePayment both set it.
        /// </summary>
        public Guid UnSelectedId
        {
            get { return _unSelectedId; }
            set
            {
                if (_unSelectedId == value)
                {
                    return;
                }
                _unSelectedId = value;
                OnPropertyChanged(nameof(UnSelectedId));
            }
        }

        private string _selectedMember;

        /// <summary>
        /// SelectedMember, PaymentDescription and Amount are copied from the tapped row. Their only
        /// use is to fill the confirmation text in CreatePayment.
        /// </summary>
        private string SelectedMember
        {
            get { return _selectedMember; }
            set
            {
                if (string.Equals(_selectedMember, value, StringComparison.Ordinal))
                {
                    return;
                }
                _selectedMember = value;
                OnPropertyChanged(nameof(SelectedMember));
            }
        }

        private string _paymentDescription;

        private string PaymentDescription
        {
            get { return _paymentDescription; }
            set
            {
                if (string.Equals(_paymentDescription, value, StringComparison.Ordinal))
                {
                    return;
                }
                _paymentDescription = value;
                OnPropertyChanged(nameof(PaymentDescription));
            }
        }

        private decimal _amount;

        private decimal Amount
        {
            get { return _amount; }
            set
            {
                if (decimal.Equals(_amount, value))
                {
                    return;
                }
                _amount = value;
                OnPropertyChanged(nameof(Amount));
            }
        }

        public PaymentsOverdueModel()
        {
            _paymentService = new PaymentService();
            // Starting with an empty list means bindings and SetSelection work before Init has
            // loaded anything.
            PaymentSummaryList = new System.Collections.ObjectModel.ObservableCollection<PaymentOverdueSummary>();
        }

        private async Task SetSelection()
        {
            await Task.WhenAll(PaymentSummaryList.Select(async summary =>
            {
                // For example, with row ids A and B and PaymentRequestId equal to A, row A gets
                // the highlight colour and B turns transparent. With PaymentRequestId set to
                // Guid.Empty, every row with a non-empty Id becomes transparent. The work is
                // synchronous, and Task.WhenAll only joins the per-row lambdas.
                summary.BgColor = summary.Id == PaymentRequestId ? Color.FromHex("#66b2ee") : Color.Transparent;

                await _completedTask;
            }));
        }

        internal override async Task Init()
        {
            // Loading stays true until the commands are built below, and it is cleared even when
            // loading throws, because the catch swallows the exception.
            Loading = true;
            // A fresh collection on each call means the reload after a payment replaces the old
            // rows instead of adding to them.
            PaymentSummaryList = new System.Collections.ObjectModel.ObservableCollection<PaymentOverdueSummary>();
            if (App.Current != null)
            {
                var appState = App.State;
                if (appState != null)
                {
                    try
                    {
                        var paymentRequestItems =
                            await _paymentService.GetOrganisationPaymentRequests();
                        // Filtering only happens when requests came back and member summaries
                        // exist; otherwise the list stays empty and no payment modes are set.
                        if (paymentRequestItems != null && paymentRequestItems.Count > 0 &&
                            appState.MemberSummaries != null)
                        {
                            // Keeps requests that are Pending and have a due date before the
                            // current UTC time. For example, a pending request due yesterday is
                            // kept, while one due tomorrow, one with no due date, or one that is
                            // not pending is dropped.
                            paymentRequestItems = paymentRequestItems.Where(
                                                        x =>
                                                            x.PaymentRequestStatus ==
                                                            PaymentRequestStatus.Pending)
                                                    .Where(
                                                        x =>
                                                            x.DatePaymentDue.HasValue && x.DatePaymentDue.Value <
                                                            DateTime.UtcNow)
                                                    .ToList();

                            if (paymentRequestItems.Any() && appState.MemberSummaries != null)
                            {
                                foreach (PaymentRequestSummaryItem item in paymentRequestItems)
                                {
                                    // The member is matched by Id against the request's PersonaId.
                                    // A request whose member is missing or has no name, or whose
                                    // description is empty, is skipped silently.
                                    // DatePaymentDue.Value is safe here because the filter above
                                    // removed requests without a due date.
                                    var member = appState.MemberSummaries.FirstOrDefault(m => m.Id == item.PersonaId);
                                    string memberName = member?.FullName;

                                    if (!string.IsNullOrEmpty(memberName) &&
                                        !string.IsNullOrEmpty(item.Description))
                                    {
                                        PaymentSummaryList.Add(new PaymentOverdueSummary(
                                                                   item.Id, memberName, item.Description,
                                                                   item.DatePaymentDue.Value, item.PersonaId,
                                                                   item.Amount));
                                    }
                                }
                            }
                        }

                        // Sort By Overdue
                        if (PaymentSummaryList != null && PaymentSummaryList.Any())
                        {
                            // Sorting ascending puts the oldest due date, the most overdue, first.
                            // Building a new collection raises a single PaymentSummaryList change
                            // instead of one event per item.
                            PaymentSummaryList =
                                new System.Collections.ObjectModel.ObservableCollection<PaymentOverdueSummary>(
                                    PaymentSummaryList
                                        .OrderBy(x => x.OverDue)
                                        .ToList());

                            // The payment mode options are only rebuilt when at least one row
                            // exists. Setting SelectedIndex to -1 afterwards clears any earlier
                            // choice, so the user must pick a mode again.
                            var list =
                                WELVOTO.Mobile.Core.Utils.Common.ConvertEnumToReadableList(default(PaymentMode), PaymentMode.BankTransfer,
                                                                 PaymentMode.Cash);

                            PaymentModeOptions = new System.Collections.ObjectModel.ObservableCollection<string>(list);
                            SelectedIndex = -1;

                        }
                    }
                    catch (Exception)
                    {
                        // Unable to load payments
                    }
                }
            }

            
            // Toggles the selection. Tapping A with nothing selected selects A and shows the
            // payment panel. Tapping A again records A in UnSelectedId, clears the selection and
            // hides the panel. Tapping B while A is selected switches straight to B.
            RequestSelected = new Command(async param =>
           {
               // If nothing was selected before this tap, any earlier deselection record is
               // cleared first.
               if (PaymentRequestId == Guid.Empty)
               {
                   UnSelectedId = Guid.Empty;
               }

               // A direct cast: a null parameter leaves nothing to do, while a parameter of
               // another type throws.
               var payment = (PaymentOverdueSummary)param;

               if (payment != null)
               {
                   if (PaymentRequestId != payment.Id)
                   {
                       PaymentRequestId = payment.Id;
                       OrganisationMemberId = payment.PersonaId;
                       SelectedMember = payment.Name;
                       PaymentDescription = payment.Type;
                       Amount = payment.Amount;
                       IsPaymentVisible = true;
                       UnSelectedId = Guid.Empty;
                   }
                   else
                   {
                       UnSelectedId = payment.Id;
                       PaymentRequestId = Guid.Empty;
                       OrganisationMemberId = Guid.Empty;
                       IsPaymentVisible = false;
                   }

                   // The rows are repainted after every change so the highlight follows
                   // PaymentRequestId.
                   await SetSelection();
               }
               
           });

            CreatePayment = new Command(async () =>
            {
                // -1 means no payment mode was picked, so the user is told a mode is required and
                // nothing is sent.
                if (SelectedIndex == -1)
                {
                    await DisplayAlert(AppResources.Attention, AppResources.PaymentModeRequired, AppResources.OkButton);
                }
                else
                {
                    // The confirmation flow is queued on the main thread, so the command returns
                    // before the user answers.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // The interpolated string contains only the resource text, which therefore
                        // acts as the format string; its placeholders receive the member name,
                        // description and amount in that order.
                        string message = string.Format($"{AppResources.ManualPayment}", SelectedMember, PaymentDescription, Amount);

                        if (await DisplayAlert(AppResources.YesToConfirm, message, AppResources.YesButton,
                            AppResources.NoButton))
                        {
                            // Spaces are stripped from the chosen readable option before parsing,
                            // so "Bank Transfer" becomes "BankTransfer". Enum.TryParse is
                            // case-sensitive here.
                            PaymentMode paymentMode;

                            // Converting Text to Enum (the options are the readable names, "Debit Card")
                            if (!Enum.TryParse(PaymentModeOptions[SelectedIndex].Replace(" ", ""), out paymentMode))
                            {
                                paymentMode = PaymentMode.Unknown; // Initializing it to Unknown, if unable to parse
                            }

                            CreateManualPayment paymentData = new CreateManualPayment()
                            {
                                PaymentId = Guid.NewGuid(),
                                PaymentDate = DateTime.UtcNow,
                                Reference = "ref",
                                PaymentRequestId = PaymentRequestId,
                                OrganisationMemberId = OrganisationMemberId,
                                PaymentMode = paymentMode,
                                Note = PaymentNote
                            };

                            var response = await _paymentService.CreateManualPaymentForMember(paymentData);

                            // A null response counts as success. A non-null response shows the
                            // error alert only when it carries a message, and with an empty
                            // message nothing is shown.
                            if (response == null)
                            {
                                // Success
                                await DisplayAlert(AppResources.Payments, AppResources.PaymentSuccess, AppResources.OkButton);
                                IsPaymentVisible = false;
                                PaymentRequestId = Guid.Empty;
                                // Init reloads the requests, rebuilds the list and commands, and
                                // runs OnModelReady again.
                                await Init();
                            }
                            else if (!string.IsNullOrEmpty(response.Message))
                            {
                                // There was some error
                                await DisplayAlert(AppResources.Attention, "An error occurred while creating new Payment. Please try again later.",
                                    AppResources.OkButton);
                            }
                        }
                        else
                        {
                            // Declining clears the selection the same way a second tap on the row
                            // does: the id goes to UnSelectedId and the rows are repainted.
                            IsPaymentVisible = false;
                            UnSelectedId = PaymentRequestId;
                            PaymentRequestId = Guid.Empty;
                            await SetSelection();
                        }
                    });
                }
            });

            // The parameter passed to the command is ignored, and every execution navigates to a
            // new PaymentsHistoryModel.
            ShowPaymentHistory = GetNavigationCommand(paiId => new PaymentsHistoryModel());
            Loading = false;

            // The view is signalled only after the list, options and commands are all in place,
            // with this model passed as the parameter.
            OnModelReady?.Execute(this);

            await base.Init();
        }

    }
}
