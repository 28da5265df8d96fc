/*
 * Backs the screen that creates one-off or recurring payment requests for selected members,
 * exposing bindable properties and commands whose setters raise change notifications only when the
 * value really changes. The constructor seeds form defaults and the recurring-interval options.
 * Init then loads config, the fee mode and member and group data from the app state, and builds
 * every command, so each command property stays null until Init has run. The page is driven
 * through events that show or hide the payment, reminder-days and itemised sub-screens and push a
 * new amount string. Itemised rows feed DoneButtonCommand, which totals them into ItemisedCosts,
 * and CreateRequest validates the form in a fixed order before sending a single or recurring
 * request through PaymentService and reporting success or the members that failed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Capture.Mobile.Common;
using Capture.Mobile.Resx;
using Capture.Mobile.Services;
using Capture.Mobile.Services.LocalModels.Payments;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.Shared.Utils;
using Capture.Mobile.ViewModels;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamvvm;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using WELVOTO.Mobile.Core.Utils;
using Capture.Mobile.Shared;

namespace Capture.Mobile.Views.Payments
{
    public class CreatePaymentRequestModel : CaptureBasePageModel
    {
        /// <summary>
        /// Each of these carries a bool meaning show (true) or hide (false); the commands below
        /// raise them with true, and DoneButtonCommand raises the itemised one with false to close
        /// that sub-screen.
        /// </summary>
        public event EventHandler<bool> HideAndDisplayPaymentsScreen,
            HideAndDisplayPaymentsRemainderNumberOfDays,
            HideAndDisplayItemisedScreen;
        /// <summary>
        /// Carries the itemised total as a string, formatted with decimal.ToString in the current
        /// culture, so the page can write it into the amount field.
        /// </summary>
        public event EventHandler<string> UpdateAmount;
        private readonly ConfigService _configService;
        private readonly IOrganisationService _organisationService;
        private PaymentInterval _recurringPaymentInterval = PaymentInterval.None;

        /// <summary>
        /// Runs InitialiseFormData first; this works because the Request field initializer has
        /// already created the PaymentRequestModel it writes into, and it needs none of the
        /// services created after it.
        /// </summary>
        public CreatePaymentRequestModel()
        {
            InitialiseFormData();
            _configService = new ConfigService();
            _organisationService = new OrganisationService();
            var _recurringList =
                WELVOTO.Mobile.Core.Utils.Common.ConvertEnumToReadableList<PaymentInterval>(PaymentInterval.None);

            // The picker options are the readable names from the helper, and SelectedIndex indexes
            // into this list; CreateRequest later parses the selected text back into a
            // PaymentInterval.
            RecurringPaymentOptions = new ObservableCollection<string>(_recurringList);
            // Starts empty rather than null, so the members text reads "0 Students Selected" and
            // CreateRequest's member check fails with the select-one-member alert until something
            // is picked.
            SelectedMembers = new List<Guid>();
        }

        ICommand recurringindexchanged;
        /// <summary>
        /// Each of these properties follows the same pattern: an equal value returns early without
        /// notifying, and reference types such as collections and commands are compared with
        /// object.Equals, so only assigning a different instance raises a notification.
        /// </summary>
        public ICommand RecurringIndexChanged { get { return recurringindexchanged; } set { if (object.Equals(recurringindexchanged, value)) return; recurringindexchanged = value; OnPropertyChanged("RecurringIndexChanged"); } }
        ICommand createRequest;
        public ICommand CreateRequest { get { return createRequest; } set { if (object.Equals(createRequest, value)) return; createRequest = value; OnPropertyChanged("CreateRequest"); } }
        ICommand onmodify;
        public ICommand OnModify { get { return onmodify; } set { if (object.Equals(onmodify, value)) return; onmodify = value; OnPropertyChanged("OnModify"); } }
        ICommand addnotes;
        public ICommand AddNotes { get { return addnotes; } set { if (object.Equals(addnotes, value)) return; addnotes = value; OnPropertyChanged("AddNotes"); } }
        ICommand itemisedbilling;
        public ICommand ItemisedBilling { get { return itemisedbilling; } set { if (object.Equals(itemisedbilling, value)) return; itemisedbilling = value; OnPropertyChanged("ItemisedBilling"); } }
        bool isrecurringpayment;
        public bool IsRecurringPayment { get { return isrecurringpayment; } set { if (isrecurringpayment == value) return; isrecurringpayment = value; OnPropertyChanged("IsRecurringPayment"); } }
        string recurringpaymenttext;
        public string RecurringPaymentText { get { return recurringpaymenttext; } set { if (string.Equals(recurringpaymenttext, value, StringComparison.Ordinal)) return; recurringpaymenttext = value; OnPropertyChanged("RecurringPaymentText"); } }
        int selectedindex;
        public int SelectedIndex { get { return selectedindex; } set { if (selectedindex == value) return; selectedindex = value; OnPropertyChanged("SelectedIndex"); } }
        Config config;
        private Config _config { get { return config; } set { if (object.Equals(config, value)) return; config = value; OnPropertyChanged("_config"); } }
        int selecteddaysindex;
        public int SelectedDaysIndex { get { return selecteddaysindex; } set { if (selecteddaysindex == value) return; selecteddaysindex = value; OnPropertyChanged("SelectedDaysIndex"); } }
        ObservableCollection<string> recurringpaymentoptions;
        public ObservableCollection<string> RecurringPaymentOptions { get { return recurringpaymentoptions; } set { if (object.Equals(recurringpaymentoptions, value)) return; recurringpaymentoptions = value; OnPropertyChanged("RecurringPaymentOptions"); } }
        List<Guid> selectedmembers;
        public List<Guid> SelectedMembers { get { return selectedmembers; } set { if (object.Equals(selectedmembers, value)) return; selectedmembers = value; OnPropertyChanged("SelectedMembers"); } }
        List<MemberSummary> members;
        public List<MemberSummary> Members { get { return members; } set { if (object.Equals(members, value)) return; members = value; OnPropertyChanged("Members"); } }
        /// <summary>
        /// Holds the raw form input; Amount and NumberofRecurringPayments are strings that
        /// CreateRequest and GetTransactionFees parse themselves.
        /// </summary>
        PaymentRequestModel _request = new PaymentRequestModel();
        public PaymentRequestModel Request { get { return _request; } set { if (object.Equals(_request, value)) return; _request = value; OnPropertyChanged("Request"); } }
        DateTime duedate;
        /// <summary>
        /// Used as the due date of a one-off request; a recurring request uses FirstDueDate
        /// instead.
        /// </summary>
        public DateTime DueDate { get { return duedate; } set { if (DateTime.Equals(duedate, value)) return; duedate = value; OnPropertyChanged("DueDate"); } }
        DateTime firstduedate;
        public DateTime FirstDueDate { get { return firstduedate; } set { if (DateTime.Equals(firstduedate, value)) return; firstduedate = value; OnPropertyChanged("FirstDueDate"); } }
        string remainderbeforedays;
        /// <summary>
        /// Kept as a string from the reminder-days picker; RecurringIndexChanged resets it to null,
        /// and CreateRequest rejects a recurring request while it is null or empty.
        /// </summary>
        public string RemainderBeforeDays { get { return remainderbeforedays; } set { if (string.Equals(remainderbeforedays, value, StringComparison.Ordinal)) return; remainderbeforedays = value; OnPropertyChanged("RemainderBeforeDays"); } }
        ObservableCollection<string> remainderbeforedaysoptions;
        public ObservableCollection<string> RemainderBeforeDaysOptions { get { return remainderbeforedaysoptions; } set { if (object.Equals(remainderbeforedaysoptions, value)) return; remainderbeforedaysoptions = value; OnPropertyChanged("RemainderBeforeDaysOptions"); } }

        bool isbtnnotesvisible;
        public bool IsBtnNotesVisible
        {
            get { return isbtnnotesvisible; }
            set
            {
                if (isbtnnotesvisible == value)
                    return;
                isbtnnotesvisible = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Starts true, while InitialiseFormData also makes the add-notes button visible; AddNotes
        /// then hides the button and sets this to true.
        /// </summary>
        bool isNotesVisible = true;
        public bool IsNotesVisible
        {
            get { return isNotesVisible; }
            set
            {
                if (isNotesVisible == value)
                    return;
                isNotesVisible = value;
                OnPropertyChanged();
            }
        }

        List<GroupSummary> groups;
        public List<GroupSummary> Groups { get { return groups; } set { if (object.Equals(groups, value)) return; groups = value; OnPropertyChanged("Groups"); } }
        Dictionary<Guid, List<MemberSummary>> membersByGroup;
        /// <summary>
        /// Filled in Init with a new dictionary copied from the app state, so later edits to this
        /// dictionary do not touch the app state's own one.
        /// </summary>
        public Dictionary<Guid, List<MemberSummary>> MembersByGroup { get { return membersByGroup; } set { if (object.Equals(membersByGroup, value)) return; membersByGroup = value; OnPropertyChanged("MembersByGroup"); } }
        ObservableCollection<MemberSummary> memberList;
        public ObservableCollection<MemberSummary> MemberList { get { return memberList; } set { if (object.Equals(memberList, value)) return; memberList = value; OnPropertyChanged("MemberList"); } }
        string selectedmemberstext;
        public string SelectedMembersText
        {
            get { return selectedmemberstext; }
            set
            {
                if (string.Equals(selectedmemberstext, value, StringComparison.Ordinal)) return;
                selectedmemberstext = value;
                OnPropertyChanged("SelectedMembersText");
            }
        }

        bool showloading;
        /// <summary>
        /// Set to true when CreateRequest starts and back to false on every early return and once
        /// more after the try/catch, so the indicator clears on success, validation failure and
        /// exceptions alike.
        /// </summary>
        public bool ShowLoading
        {
            get { return showloading; }
            set
            {
                if (showloading == value) return;
                showloading = value;
                OnPropertyChanged("ShowLoading");
            }
        }

        /// <summary>
        /// Sets up the itemised rows, loads data when the app and its state exist, refreshes the
        /// members text and then creates all commands; base.Init is awaited only at the end, after
        /// the commands are in place.
        /// </summary>
        internal override async Task Init()
        {
            var app = (App)Application.Current;
            ItemisedCosts = new List<KeyValuePair<string, decimal>>();
            // Starts with two blank rows, each with its own Guid and a Delete command bound to
            // DeleteEntry, so a row can remove itself by Id.
            ItemisedEntries = new ObservableCollection<ItemisedEntry>
            {
                new ItemisedEntry
                {
                    Id = Guid.NewGuid(),
                    Delete = new Command<Guid>(DeleteEntry)
                },
                new ItemisedEntry
                {
                    Id = Guid.NewGuid(),
                    Delete = new Command<Guid>(DeleteEntry)
                }
            };

            // When App.State is null, _config, isInclusive, Members, Groups, MembersByGroup and
            // MemberList keep their earlier values, which are null on first load.
            if (app != null)
            {
                var appState = App.State;
                if (appState != null)
                {
                    _config = await _configService.GetConfig();
                    // The fee mode is stored in a nullable field; GetTransactionFees treats null
                    // as exclusive.
                    isInclusive = await _organisationService.IsTransactionFeesInclusive();
                    Members = appState.MemberSummaries.ToList();
                    Groups = appState.GroupSummaries.ToList();
                    MembersByGroup = appState.MembersByGroup.ToDictionary(c => c.Key, c => c.Value);
                    // MemberList lists only members that are enabled and not deleted, while
                    // Members keeps every summary so names can still be looked up after a failed
                    // request.
                    MemberList = new ObservableCollection<MemberSummary>(appState.MemberSummaries.Where(m => m.IsEnabled && !m.IsDeleted));
                }
            }
            // Called after loading so the label matches SelectedMembers, which is still empty at
            // this point unless a binding has set it.
            UpdateMembersText();


            // InitialiseFormData sets SelectedIndex to -1 in the constructor, so unless a binding
            // changes it before Init runs, the interval here starts as None.
            if (SelectedIndex == -1)
            {
                _recurringPaymentInterval = PaymentInterval.None;
            }
            else
            {
                _recurringPaymentInterval = (PaymentInterval)Enum.Parse(typeof(PaymentInterval), RecurringPaymentText);
            }

            // Rebuilds the reminder-days choices each time the interval changes; the old choice is
            // cleared and RemainderBeforeDays is set to null, so a value picked for one interval
            // cannot carry over to another.
            RecurringIndexChanged = new Command(x =>
            {
                if (RemainderBeforeDaysOptions != null && RemainderBeforeDaysOptions.Any())
                {
                    RemainderBeforeDaysOptions.Clear();
                }

                RemainderBeforeDays = null;

                // Index 0 allows 0 to 5 days (six options); any other index, including -1, allows
                // 0 to 28 days (29 options).
                if (SelectedIndex == 0)
                {
                    if (RemainderBeforeDaysOptions == null)
                    {
                        RemainderBeforeDaysOptions = new ObservableCollection<string>();
                    }
                    for (int i = 0; i <= 5; i++)
                    {
                        RemainderBeforeDaysOptions.Add(Convert.ToString(i));
                    }
                }
                else
                {
                    if (RemainderBeforeDaysOptions == null)
                    {
                        RemainderBeforeDaysOptions = new ObservableCollection<string>();
                    }
                    for (int i = 0; i <= 28; i++)
                    {
                        RemainderBeforeDaysOptions.Add(Convert.ToString(i));
                    }
                }

                // The reminder-days picker is only shown after its options have been rebuilt.
                HideAndDisplayPaymentsRemainderNumberOfDays?.Invoke(this, true);
            });

            OnModify = new Command(param =>
            {
                HideAndDisplayPaymentsScreen?.Invoke(this, true);
                Utils.SendDataToAmplitude("CreatePaymentRequestPage_Modify_Click");
            });

            // Swaps the add-notes button for the notes field; it only changes visibility and does
            // not touch Request.Notes.
            AddNotes = new BaseCommand(param =>
            {
                IsBtnNotesVisible = false;
                IsNotesVisible = true;
                Utils.SendDataToAmplitude("CreatePaymentRequestPage_AddNotes_Click");
            });

            ItemisedBilling = new Command(param =>
            {
                HideAndDisplayItemisedScreen?.Invoke(this, true);
                Utils.SendDataToAmplitude("CreatePaymentRequestPage_ItemisedBilling_Click");
            });

            AddMoreItemsCommand = new BaseCommand(param =>
            {
                // Adds a blank row with a new Id and a delete command wired to DeleteEntry.
                ItemisedEntries.Add(new ItemisedEntry
                {
                    Id = Guid.NewGuid(),
                    Delete = new Command<Guid>(DeleteEntry)
                });
                // Replaces the collection with a copy after adding, so the ItemisedEntries setter
                // sees a new reference and raises a change notification for the whole list.
                ItemisedEntries = new ObservableCollection<ItemisedEntry>(ItemisedEntries);
            });

            // Recomputes the itemised total from scratch: ItemisedCosts is rebuilt, and only rows
            // with a non-empty description and an amount that parses as a decimal are counted.
            DoneButtonCommand = new Command(() =>
            {
                var total = 0m;
                ItemisedCosts = new List<KeyValuePair<string, decimal>>();

                foreach (var amount in ItemisedEntries)
                {
                    // Example: rows ("Trip","10.50"), ("","5") and ("Lunch","abc") give a total of
                    // 10.50 and one cost entry; the second row is skipped for its empty
                    // description and the third because its amount does not parse.
                    if (!string.IsNullOrEmpty(amount.Amount) &&
                        !string.IsNullOrEmpty(amount.Description) &&
                        decimal.TryParse(amount.Amount, out var value))
                    {
                        total += value;

                        ItemisedCosts.Add(new KeyValuePair<string, decimal>(amount.Description, value));
                    }

                }
                UpdateAmount?.Invoke(this, total.ToString());
                // The manual amount field is editable again only when no row was valid; with the
                // example above it is locked and the button reads "Itemised Billing (1)".
                AmountEntryEnabled = !ItemisedCosts.Any();
                ItemisedButtonText = $"Itemised Billing ({ItemisedCosts.Count})";
                HideAndDisplayItemisedScreen?.Invoke(this, false);
            });

            // Does nothing while offline, and nothing for a null group or one with an empty Id.
            OnGroupChanged = new Command(async param =>
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    // A direct cast, so a parameter that is not a GroupSummary throws inside the
                    // command instead of being ignored.
                    var group = (GroupSummary)param;
                    if (group != null &&
                        group.Id != Guid.Empty)
                    {
                        if (group.Members == null ||
                            group.Members.Count == 0)
                        {
                            // Organisation data is reloaded before the prompt, whatever the user
                            // then answers.
                            await DataUtils.LoadOrgData(); //make sure we're up to date
                            if (await ((Page)this.GetCurrentPage<CreatePaymentRequestModel>()).DisplayAlert(
                                    AppResources.NoMembers,
                                    AppResources.NoMembersBody, AppResources.YesButton, AppResources.NoButton))
                            {
                                // A yes answer opens the reports page with the "#children"
                                // argument; a no answer leaves the user on this page.
                                await this.SafeNavigate<ReportsPageModel>(new ReportsPageModel("#children", false));
                            }
                        }
                    }
                }

            });

            // Validates in a fixed order: members, description, amount parse, amount above zero,
            // then for recurring requests the interval index, the payment count, the reminder days
            // and the parsed interval. The first failure shows its alert, clears the loading flag
            // and returns without calling the service.
            CreateRequest = new Command(async x =>
            {
                try
                {
                    ShowLoading = true;
                    var selectedMembers = new List<Guid>();

                    // Copies the selected ids into a new list, so the request holds its own list
                    // rather than the bound SelectedMembers list.
                    if (SelectedMembers != null &&
                        SelectedMembers.Count > 0)
                    {
                        foreach (var memberId in SelectedMembers)
                        {
                            selectedMembers.Add(memberId);
                        }
                    }
                    else
                    {
                        await ((Page)this.GetCurrentPage<CreatePaymentRequestModel>()).DisplayAlert(AppResources.Attention,
                            AppResources.SelectOneMember, AppResources.OkButton);
                        ShowLoading = false;
                        return;
                    }

                    // Captured before the recurring branch, which replaces it with FirstDueDate.
                    var dueDate = DueDate;

                    if (string.IsNullOrEmpty(Request.Description))
                    {
                        await ((Page)this.GetCurrentPage<CreatePaymentRequestModel>()).DisplayAlert(AppResources.Attention,
                            AppResources.PaymentValidationDescription, AppResources.OkButton);
                        ShowLoading = false;
                        return;
                    }

                    var amount = 0M;

                    // Text such as "abc" fails here; "0" or "-5" parse and are then rejected by
                    // the positive-amount check below.
                    if (!decimal.TryParse(Request.Amount, out amount))
                    {
                        await ((Page)this.GetCurrentPage<CreatePaymentRequestModel>()).DisplayAlert(AppResources.Attention,
                            AppResources.PaymentValidationAmount, AppResources.OkButton);
                        ShowLoading = false;
                        return;
                    }

                    if (string.IsNullOrEmpty(Request.Amount) || amount <= 0)
                    {
                        await ((Page)this.GetCurrentPage<CreatePaymentRequestModel>()).DisplayAlert(AppResources.Attention,
                            AppResources.PaymentValidationAmount, AppResources.OkButton);
                        ShowLoading = false;
                        return;
                    }

                    var _paymentInterval = PaymentInterval.None;

                    // Only the recurring path checks the interval, the count and the reminder
                    // days; one-off requests skip these fields.
                    if (Request.IsRecurringPayment)
                    {
                        if (SelectedIndex == -1)
                        {
                            await ((Page)this.GetCurrentPage<CreatePaymentRequestModel>()).DisplayAlert(AppResources.Attention,
                                AppResources.RecurringPaymentValidationInterval, AppResources.OkButton);
                            ShowLoading = false;
                            return;
                        }

                        var recurringPayments = 0;

                        // The parsed count is not used afterwards; the request below converts
                        // NumberofRecurringPayments again with Convert.ToInt32, which agrees with
                        // this parse for input that passed it.
                        if (!int.TryParse(Request.NumberofRecurringPayments, out recurringPayments))
                        {
                            await ((Page)this.GetCurrentPage<CreatePaymentRequestModel>()).DisplayAlert(AppResources.Attention,
                                AppResources.NumberofRecurringPayments, AppResources.OkButton);
                            ShowLoading = false;
                            return;
                        }

                        if (string.IsNullOrEmpty(RemainderBeforeDays))
                        {
                            await ((Page)this.GetCurrentPage<CreatePaymentRequestModel>()).DisplayAlert(AppResources.Attention,
                                AppResources.RecurringPaymentValidationReminderBeforeDays, AppResources.OkButton);
                            ShowLoading = false;
                            return;
                        }

                        dueDate = FirstDueDate;

                        if (SelectedIndex != -1)
                        {
                            // Parses the text of the selected option back into a PaymentInterval;
                            // text that does not parse leaves None, which the next check reports
                            // as an invalid interval.
                            if (!Enum.TryParse(RecurringPaymentOptions[SelectedIndex], out _paymentInterval))
                            {
                                _paymentInterval = PaymentInterval.None;
                            }
                        }

                        if (_paymentInterval == PaymentInterval.None)
                        {
                            await ((Page)this.GetCurrentPage<CreatePaymentRequestModel>()).DisplayAlert(AppResources.Attention,
                                AppResources.PaymentIntervalValidation, AppResources.OkButton);
                            ShowLoading = false;
                            return;
                        }
                    }
                    else
                    {
                        // One-off requests store "0" as the number of recurring payments.
                        Request.NumberofRecurringPayments = "0";
                    }

                    // Empty notes are sent as null, while an empty message is sent as an empty
                    // string.
                    string notes = null;

                    if (!string.IsNullOrEmpty(Request.Notes))
                        notes = Request.Notes;

                    //Get Additional Message String
                    string message = !string.IsNullOrEmpty(Request.Message) ? Request.Message : string.Empty;

                    var payment = new PaymentService();

                    Response response;

                    // One-off requests go to CreatePaymentRequestsForMembers; recurring ones also
                    // carry the count, the interval and the reminder days to
                    // CreateRecurringPaymentRequestsForMembers. Both carry ItemisedCosts as last
                    // built by DoneButtonCommand.
                    if (!Request.IsRecurringPayment)
                    {
                        var request = new CreatePaymentRequestForMembers(Request.Description, dueDate, amount,
                            notes, selectedMembers, ItemisedCosts, message);

                        response = await payment.CreatePaymentRequestsForMembers(request);
                    }
                    else
                    {
                        var request = new CreateRecurringPaymentRequestForMembers(Request.Description, dueDate, amount,
                            notes, Convert.ToInt32(Request.NumberofRecurringPayments), _paymentInterval, Convert.ToInt32(RemainderBeforeDays),
                            selectedMembers, ItemisedCosts, message);

                        response = await payment.CreateRecurringPaymentRequestsForMembers(request);
                    }

                    // A null response and an exception both produce the same general failure
                    // alert.
                    if (response != null)
                    {
                        // A null Message counts as success: the confirmation is shown and the page
                        // is popped.
                        if (response.Message == null)
                        {
                            await(this.GetCurrentPage<CreatePaymentRequestModel>() as Page).DisplayAlert(
                                AppResources.Payments,
                                AppResources.PaymentRequestSuccess, AppResources.OkButton);

                            //Close this page and go back to the previous one
                            await this.PopPageAsync();
                        }
                        else
                        {
                            if (response.Message != null)
                            {
                                // Collects the names of the selected members whose ids appear in
                                // the message; an id with no matching entry in Members adds null,
                                // which string.Join writes as an empty name.
                                var students = new List<string>();

                                // response.Message is treated as a comma-separated list of member
                                // ids; a part that is not a valid Guid makes the Guid constructor
                                // throw, and the catch below then shows the general failure alert.
                                foreach (var a in response.Message.Split(',').ToList())
                                {
                                    foreach (var memberId in SelectedMembers)
                                    {
                                        if (memberId == new Guid(a))
                                        {
                                            var student = Members?.FirstOrDefault(m => m.Id == memberId)?.FullName;
                                            students.Add(student);
                                        }
                                    }
                                }


                                await ((Page)this.GetCurrentPage<CreatePaymentRequestModel>()).DisplayAlert(AppResources.Attention,
                                    "An error occurred while creating Payment Request for " + string.Join(",", students) + ". Please try again later.", AppResources.OkButton);
                            }
                        }
                    }
                    else
                    {
                        await ((Page)this.GetCurrentPage<CreatePaymentRequestModel>()).DisplayAlert(AppResources.Attention,
                            "An error occurred while creating new Payment Request. Please try again later.", AppResources.OkButton);
                    }
                    // Sent only when the flow reaches the end of the try block without throwing;
                    // early validation returns and the catch path skip it.
                    Utils.SendDataToAmplitude("CreatePaymentRequestPage_CreateRequest_Click");
                }
                catch (Exception)
                {
                    await ((Page)this.GetCurrentPage<CreatePaymentRequestModel>()).DisplayAlert(AppResources.Attention,
                        "An error occurred while creating new Payment Request. Please try again later.", AppResources.OkButton);
                }

                // Runs after both the try and the catch, so loading is cleared even after an
                // exception.
                ShowLoading = false;
            });

            await base.Init();
        }

        private void AddEntry()
        {
            ItemisedEntries.Add(new ItemisedEntry
            {
                Id = Guid.NewGuid(),
                Delete = new Command<Guid>(DeleteEntry)
            });
            var _currentPage = this.GetCurrentPage<CreatePaymentRequestModel>() as CreatePaymentRequest;
            _currentPage.UpdateBillingItems();
            OnPropertyChanged("ItemisedEntries");
        }

        /// <summary>
        /// Removes the row with the given Id, or does nothing if no row matches.
        /// </summary>
        private void DeleteEntry(Guid id)
        {
            var item = ItemisedEntries.FirstOrDefault(x => x.Id == id);
            if (item != null)
            {
                ItemisedEntries.Remove(item);
                // Rebuilds the collection so the setter sees a new reference and notifies bindings
                // of the change.
                ItemisedEntries = new ObservableCollection<ItemisedEntry>(ItemisedEntries);
            }
        }

        /// <summary>
        /// Resets the form to its starting state: no interval selected, amount entry enabled, empty
        /// text fields, both due dates set to now, the notes button shown and the itemised button
        /// without a count.
        /// </summary>
        private void InitialiseFormData()
        {
            SelectedIndex = -1;
            AmountEntryEnabled = true;
            Request.Description = string.Empty;
            Request.Amount = string.Empty;
            Request.NumberofRecurringPayments = string.Empty;
            // Both dates use UTC time, not local time.
            DueDate = DateTime.UtcNow;
            FirstDueDate = DateTime.UtcNow;
            Request.Notes = string.Empty;
            IsBtnNotesVisible = true;
            ItemisedButtonText = "Itemised Billing";
        }

        /// <summary>
        /// Splits the entered amount into the amount, the fee and the total using the loaded
        /// config. Empty or unparseable input returns and leaves the earlier values untouched,
        /// while zero sets all three to zero.
        /// </summary>
        public void GetTransactionFees()
        {
            var percent = _config.CommissionPercent;
            var additionalFixedAmount = _config.CommissionAdditionalFixedAmount;

            if (!string.IsNullOrEmpty(Request.Amount))
            {
                var grossAmount = 0M;

                if (!decimal.TryParse(Request.Amount, out grossAmount))
                {
                    return;
                }


                if (grossAmount == decimal.Zero)
                {
                    TransactionFee = decimal.Zero;
                    Amount = decimal.Zero;
                    Total = decimal.Zero;
                    return;
                }

                Amount = grossAmount;

                // A fee mode that is still null is treated as exclusive.
                var tfInclusive = isInclusive != null ? (bool)isInclusive : false;

                TransactionFee = PaymentCalculations.CalculateAbsoluteFee(grossAmount, percent, tfInclusive,
                    additionalFixedAmount);


                // Example, if the fee comes back as 3 for 100: inclusive gives a Total of 100 and
                // an Amount of 97; exclusive keeps an Amount of 100 and gives a Total of 103.
                if (tfInclusive)
                {
                    Total = Amount;
                    Amount = Amount - TransactionFee;
                }
                else
                {
                    Total = Amount + TransactionFee;
                }
            }
        }

        /// <summary>
        /// Uses the singular only for exactly one ("1 Student Selected"); 0, 2 or more use the
        /// plural, and a null list shows "0 Students Selected".
        /// </summary>
        public void UpdateMembersText()
        {
            if (SelectedMembers != null)
            {
                SelectedMembersText = SelectedMembers.Count == 1
                    ? SelectedMembers.Count + " Student Selected"
                    : SelectedMembers.Count + " Students Selected";
            }
            else
            {
                SelectedMembersText = "0 Students Selected";
            }
        }

        List<KeyValuePair<string, decimal>> itemisedcosts;
        /// <summary>
        /// Description and amount pairs built by DoneButtonCommand from the valid itemised rows and
        /// sent with the request; Init starts it as an empty list.
        /// </summary>
        public List<KeyValuePair<string, decimal>> ItemisedCosts
        {
            get { return itemisedcosts; }
            set
            {
                if (object.Equals(itemisedcosts, value)) return;
                itemisedcosts = value;
                OnPropertyChanged("ItemisedCosts");
            }
        }

        ObservableCollection<ItemisedEntry> itemisedentries;
        /// <summary>
        /// The editable itemised rows; AddMoreItemsCommand and DeleteEntry replace the instance
        /// after each change so the setter notifies the page.
        /// </summary>
        public ObservableCollection<ItemisedEntry> ItemisedEntries
        {
            get { return itemisedentries; }
            set
            {
                if (object.Equals(itemisedentries, value)) return;
                itemisedentries = value;
                OnPropertyChanged("ItemisedEntries");
            }
        }
        ICommand addmoreitemscommand;
        public ICommand AddMoreItemsCommand { get { return addmoreitemscommand; } set { if (object.Equals(addmoreitemscommand, value)) return; addmoreitemscommand = value; OnPropertyChanged("AddMoreItemsCommand"); } }
        ICommand doneButtonCommand;
        public ICommand DoneButtonCommand { get { return doneButtonCommand; } set { if (object.Equals(doneButtonCommand, value)) return; doneButtonCommand = value; OnPropertyChanged("DoneButtonCommand"); } }
        bool amountEntryEnabled;
        /// <summary>
        /// Set to false by DoneButtonCommand when at least one itemised cost exists, so the total
        /// then comes only from the items.
        /// </summary>
        public bool AmountEntryEnabled
        {
            get { return amountEntryEnabled; }
            set
            {
                if (amountEntryEnabled == value) return;
                amountEntryEnabled = value;
                OnPropertyChanged("AmountEntryEnabled");
            }
        }

        string itemisedbuttontext;
        /// <summary>
        /// Shows "Itemised Billing" at first and gains a count of the valid items after
        /// DoneButtonCommand runs.
        /// </summary>
        public string ItemisedButtonText
        {
            get { return itemisedbuttontext; }
            set
            {
                if (string.Equals(itemisedbuttontext, value, StringComparison.Ordinal)) return;
                itemisedbuttontext = value;
                OnPropertyChanged("ItemisedButtonText");
            }
        }

        decimal amount;
        /// <summary>
        /// Amount, Total and TransactionFee are written by GetTransactionFees; in inclusive mode
        /// Amount ends up as the net value after the fee.
        /// </summary>
        public decimal Amount { get { return amount; } set { if (decimal.Equals(amount, value)) return; amount = value; OnPropertyChanged("Amount"); } }
        decimal total;
        public decimal Total { get { return total; } set { if (decimal.Equals(total, value)) return; total = value; OnPropertyChanged("Total"); } }
        decimal transactionfee;
        public decimal TransactionFee { get { return transactionfee; } set { if (decimal.Equals(transactionfee, value)) return; transactionfee = value; OnPropertyChanged("TransactionFee"); } }
        string transactionfeetext;
        public string TransactionFeeText { get { return transactionfeetext; } set { if (string.Equals(transactionfeetext, value, StringComparison.Ordinal)) return; transactionfeetext = value; OnPropertyChanged("TransactionFeeText"); } }
        ICommand onGroupChanged;
        public ICommand OnGroupChanged { get { return onGroupChanged; } set { if (object.Equals(onGroupChanged, value)) return; onGroupChanged = value; OnPropertyChanged("OnGroupChanged"); } }
        /// <summary>
        /// Null until Init reads the organisation's fee mode; true means the fee is taken out of
        /// the entered amount.
        /// </summary>
        private bool? isInclusive;
    }
}
