/*
 * Page model for a form that creates photo books for the selected members over a date range. Init
 * reads member summaries and the photo book store from the running app's state, wraps each member
 * for selection, then builds the commands. The create command checks connectivity and validates
 * the form. It then sends one request holding a fresh id per selected member, refreshes the store,
 * and either reports failures or pops the page. UpdateMembersText must run after SelectedMembers
 * changes, because it rebuilds both the summary text and the member-to-id map that the request
 * carries. Every property setter raises a change notification only when the value differs, and
 * list properties compare by reference, so changing a list in place raises nothing.
 */
namespace Capture.Mobile.Views.PhotoBook {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Capture.Common.Controls;
    using Capture.Common.Models;
    using Capture.Mobile.Common;
    using Capture.Mobile.Services;
    using Capture.Mobile.Services.LocalModels.PhotoBook;
    using Capture.Mobile.Shared.ReadModels;
    using Capture.Mobile.State.PhotoBooks;
    using Plugin.Connectivity;
    using Xamarin.Forms;
    using Xamvvm;

    public class CreatePhotoBookModel : CaptureBasePageModel {
        private ICommand _lozengesTapped;

        public ICommand LozengesTapped {
            get => this._lozengesTapped;
            set {
                if (Equals(this._lozengesTapped, value))
                {
                    return;
                }

                this._lozengesTapped = value;
                this.OnPropertyChanged(nameof(this.LozengesTapped));
            }
        }

        private bool _showMembers;

        public bool ShowMembers {
            get => this._showMembers;
            set {
                if (this._showMembers == value)
                {
                    return;
                }

                this._showMembers = value;
                this.OnPropertyChanged(nameof(this.ShowMembers));
            }
        }

        private bool _showLoading;

        /// <summary>
        /// Raised only after the connectivity check passes, and lowered again on the validation,
        /// response-failure, empty-response, exception and success paths of the create command.
        /// </summary>
        public bool ShowLoading {
            get => this._showLoading;
            set {
                if (this._showLoading == value)
                {
                    return;
                }

                this._showLoading = value;
                this.OnPropertyChanged(nameof(this.ShowLoading));
            }
        }

        private bool _loadAddMembers;

        /// <summary>
        /// Set true while UpdateMembersText rebuilds the selection, and set false again by that
        /// method and by OnModify.
        /// </summary>
        public bool LoadAddMembers {
            get => this._loadAddMembers;
            set {
                if (this._loadAddMembers == value)
                {
                    return;
                }

                this._loadAddMembers = value;
                this.OnPropertyChanged(nameof(this.LoadAddMembers));
            }
        }

        private string _photoBookTitle;

        public string PhotoBookTitle {
            get => this._photoBookTitle;
            set {
                if (string.Equals(this._photoBookTitle, value, StringComparison.Ordinal))
                {
                    return;
                }

                this._photoBookTitle = value;
                this.OnPropertyChanged(nameof(this.PhotoBookTitle));
            }
        }

        /// <summary>
        /// Defaults to one year before construction time, in UTC. Validation rejects a FromDate
        /// later than ToDate, for example a start in March and an end in January of the same year.
        /// </summary>
        private DateTime _fromDate;

        public DateTime FromDate {
            get => this._fromDate;
            set {
                if (DateTime.Equals(this._fromDate, value))
                {
                    return;
                }

                this._fromDate = value;
                this.OnPropertyChanged(nameof(this.FromDate));
            }
        }

        private DateTime _toDate;

        public DateTime ToDate {
            get => this._toDate;
            set {
                if (DateTime.Equals(this._toDate, value))
                {
                    return;
                }

                this._toDate = value;
                this.OnPropertyChanged(nameof(this.ToDate));
            }
        }

        private ICommand _onModify;

        public ICommand OnModify {
            get => this._onModify;
            set {
                if (Equals(this._onModify, value))
                {
                    return;
                }

                this._onModify = value;
                this.OnPropertyChanged(nameof(this.OnModify));
            }
        }

        /// <summary>
        /// Starts as an empty list. Adding ids to this same list raises no notification, so
        /// UpdateMembersText has to be called to refresh the text and the id map that the create
        /// request uses.
        /// </summary>
        private List<Guid> _selectedMembers;

        public List<Guid> SelectedMembers {
            get => this._selectedMembers;
            set {
                if (Equals(this._selectedMembers, value))
                {
                    return;
                }

                this._selectedMembers = value;
                this.OnPropertyChanged(nameof(this.SelectedMembers));
            }
        }

        private string _selectedMembersText;

        public string SelectedMembersText {
            get => this._selectedMembersText;
            set {
                if (string.Equals(this._selectedMembersText, value, StringComparison.Ordinal))
                {
                    return;
                }

                this._selectedMembersText = value;
                this.OnPropertyChanged(nameof(this.SelectedMembersText));
            }
        }

        /// <summary>
        /// Snapshot of the app state's member summaries, taken in Init. The create command uses it
        /// to turn the member ids of failed responses into full names.
        /// </summary>
        private List<MemberSummary> _members;

        public List<MemberSummary> Members {
            get => this._members;
            set {
                if (Equals(this._members, value))
                {
                    return;
                }

                this._members = value;
                this.OnPropertyChanged(nameof(this.Members));
            }
        }

        /// <summary>
        /// Holds one entry per member, all unselected, after Init. The list is assigned first and
        /// filled afterwards, and ModelReady is raised only once it is filled.
        /// </summary>
        private List<WrappedSelection<MemberSummary>> _wrappedItems;

        public List<WrappedSelection<MemberSummary>> WrappedItems {
            get => this._wrappedItems;
            set {
                if (Equals(this._wrappedItems, value))
                {
                    return;
                }

                this._wrappedItems = value;
                this.OnPropertyChanged(nameof(this.WrappedItems));
            }
        }

        /// <summary>
        /// ModelReady is raised with true only when Init finds app state.
        /// HideAndDisplayPhotoBookScreen is raised by the OnModify command.
        /// </summary>
        public event EventHandler<bool> ModelReady;
        public event EventHandler<bool> HideAndDisplayPhotoBookScreen;

        private ICommand _createNewCommand;

        public ICommand CreateNewCommand {
            get => this._createNewCommand;
            set {
                if (Equals(this._createNewCommand, value))
                {
                    return;
                }

                this._createNewCommand = value;
                this.OnPropertyChanged(nameof(this.CreateNewCommand));
            }
        }

        private bool _selected;

        public bool Selected {
            get => this._selected;
            set {
                if (this._selected == value)
                {
                    return;
                }

                this._selected = value;
                this.OnPropertyChanged(nameof(this.Selected));
            }
        }

        /// <summary>
        /// Only the Selected value of each option is read, and it is passed into the create
        /// request.
        /// </summary>
        private ObservableOption _includeTitleOption;

        public ObservableOption IncludeTitleOption {
            get => this._includeTitleOption;
            set {
                if (Equals(this._includeTitleOption, value))
                {
                    return;
                }

                this._includeTitleOption = value;
                this.OnPropertyChanged(nameof(this.IncludeTitleOption));
            }
        }

        private ObservableOption _inculdeNotesOption;

        public ObservableOption InculdeNotesOption {
            get => this._inculdeNotesOption;
            set {
                if (Equals(this._inculdeNotesOption, value))
                {
                    return;
                }

                this._inculdeNotesOption = value;
                this.OnPropertyChanged(nameof(this.InculdeNotesOption));
            }
        }


        /// <summary>
        /// Carries the message for the offline, validation and exception cases. Other failures are
        /// shown directly through the current page's DisplayAlert.
        /// </summary>
        public event EventHandler<string> DisplayAlertRequest;
        private readonly IPhotoBookService _photoBookService;

        /// <summary>
        /// Sets the form defaults and creates the service directly. The commands stay null until
        /// Init builds them.
        /// </summary>
        public CreatePhotoBookModel() {
            this.ShowMembers = false;
            this.FromDate = DateTime.UtcNow.AddYears(-1);
            this.ToDate = DateTime.UtcNow;
            this.SelectedMembers = new List<Guid>();
            this._photoBookService = new PhotoBookService();
            this.MembersPhotoBookId = new Dictionary<Guid, Guid?>();
            this.IncludeTitleOption = new ObservableOption();
            this.InculdeNotesOption = new ObservableOption();
        }

        PhotoBookStore _photoBookStore;
        /// <summary>
        /// Maps each selected member id to a newly generated Guid. UpdateMembersText rebuilds it,
        /// and it is passed unchanged into the create request.
        /// </summary>
        private Dictionary<Guid, Guid?> _membersPhotoBookId;

        internal override async Task Init() {
            // App state is read only when the running application is App. Otherwise the store,
            // Members and WrappedItems keep their earlier values, which are null on a fresh
            // instance.
            if (Application.Current is App)
            {
                var appState = App.State;
                if (appState != null)
                {
                    this._photoBookStore = appState.PhotoBooks;
                    this.Members = appState.MemberSummaries.ToList();
                    this.WrappedItems = new List<WrappedSelection<MemberSummary>>();

                    foreach (var member in this.Members) {
                        this.WrappedItems.Add(new WrappedSelection<MemberSummary>() {
                            Item = member, IsSelected = false
                        });
                    }

                    this.ModelReady?.Invoke(this, true);
                }
            }

            // Clears LoadAddMembers and asks the view to switch back to the photo book screen.
            this.OnModify = new Command(
                () => {
                    this.LoadAddMembers = false;
                    this.HideAndDisplayPhotoBookScreen?.Invoke(this, true);
                });

            // With the empty starting selection, this yields "0 Children(s) Selected" and an empty
            // id map.
            this.UpdateMembersText();
            this.CreateNewCommand = new Command(async (x) => {
                // Runs before the loading flag is raised, so an offline tap never shows the
                // loading indicator.
                if (!CrossConnectivity.Current.IsConnected)
                {
                    this.DisplayAlertRequest?.Invoke(this, Resx.AppResources.NoInternet);
                    return;
                }

                this.ShowLoading = true;

                var errorString = this.ValidateCreatePhotoBookDetails();
                if (!string.IsNullOrEmpty(errorString))
                {
                    this.ShowLoading = false;
                    this.DisplayAlertRequest.Invoke(this, errorString);
                    return;
                }

                // Takes the id map from the most recent UpdateMembersText call, not from
                // SelectedMembers directly.
                var createHolidayPhotobookRequest = new CreateNewPhotoBook(
                    this.PhotoBookTitle,
                    this.MembersPhotoBookId,
                    this.FromDate,
                    this.ToDate,
                    this.IncludeTitleOption.Selected,
                    this.InculdeNotesOption.Selected
                );

                try {
                    var createResponse = await this._photoBookService.CreatePhotoBook(createHolidayPhotobookRequest);

                    if (createResponse != null && createResponse.Count > 0) {
                        // The store is refreshed as soon as any response arrives, before failures
                        // are checked, so books that were created appear even when others failed.
                        // The store is null when Init found no app state. It is awaited so that the list
                        // this page returns to finds the new books.
                        if (this._photoBookStore != null)
                        {
                            await this._photoBookStore.SynchroniseAll();
                        }

                        this.ShowLoading = false;

                        // Example: three responses with one failure produce "Error creating 3
                        // photobooks (2 successful, 1 failed)". Then there is one line per
                        // response. A successful response contributes no names, because the filter
                        // also requires a failed response, so its line holds only a space and any
                        // message. A failed response's names are joined with no separator.
                        if (createResponse.Any(r => r.Success == false)) {
                            var message = new StringBuilder();

                            message.AppendLine($"Error creating {createResponse.Count} photobooks ({createResponse.Where(r => r.Success == true).Count()} successful, {createResponse.Where(r => r.Success == false).Count()} failed)");
                            foreach (var response in createResponse) {
                                var childrenWhoseBooksFailed = this.Members.Where(m => response.MemberIds.Contains(m.Id) && response.Success == false).Select(y => y.FullName).ToList();
                                message.AppendLine(string.Join(string.Empty, childrenWhoseBooksFailed.ToArray()) + " " + (string.IsNullOrEmpty(response.Message) ? "" : ": - " + response.Message));
                            }

                            // The return skips the pop and leaves the form open. ShowLoading was
                            // already lowered before the failure check.
                            var currentPage = this.GetCurrentPage() as Page;
                            await currentPage.DisplayAlert(Resx.AppResources.Error, message.ToString(), Resx.AppResources.OkButton);
                            return;
                        }
                        // Reached only when every response succeeded. The page is popped on the
                        // main thread after the store sync has completed.
                        Device.BeginInvokeOnMainThread(async () => { await this.PopPageAsync(); });
                    }
                    else {
                        // A null or empty response skips the store sync and shows a generic alert
                        // on the main thread.
                        Device.BeginInvokeOnMainThread(async () => { await (this.GetCurrentPage() as Page)?.DisplayAlert(Resx.AppResources.Attention, "Unable to create Photo Book.", Resx.AppResources.OkButton); });
                        this.ShowLoading = false;
                    }
                }
                catch (Exception ex) {
                    string errMessage = string.Empty;

                    // Four known error codes arriving as the exception message map to localized
                    // texts. Any other message is shown as it is.
                    switch (ex.Message)
                    {
                        case "Member.NotFound":
                            errMessage = Resx.AppResources.MemberNotFound;
                            break;
                        case "PhotoBook.AlreadyCreated":
                            errMessage = Resx.AppResources.AlreadyCreated;
                            break;
                        case "PhotoBook.NoMemberAdded":
                            errMessage = Resx.AppResources.NoMemberAdded;
                            break;
                        case "PhotoBook.PermissionDenied":
                            errMessage = Resx.AppResources.PermissionDenied;
                            break;
                        default:
                            errMessage = ex.Message;
                            break;
                    }
                    this.DisplayAlertRequest?.Invoke(this, errMessage);
                }
                // Lowers the loading flag after the exception path. On the empty-response path it
                // was already lowered.
                this.ShowLoading = false;
            });
            await base.Init();
        }

        /// <summary>
        /// Each call clears the map and assigns new Guids, so ids from an earlier call are not
        /// kept. A duplicated member id is added only once. Examples: one id gives "1 Children
        /// Selected", three give "3 Children(s) Selected", and null or empty gives "0 Children(s)
        /// Selected".
        /// </summary>
        public void UpdateMembersText() {
            this.LoadAddMembers = true;

            this.MembersPhotoBookId.Clear();

            if (this.SelectedMembers != null && this.SelectedMembers.Count >= 1)
            {
                this.SelectedMembersText = this.SelectedMembers.Count == 1 ? this.SelectedMembers.Count + " Children Selected" : this.SelectedMembers.Count + " Children(s) Selected";

                foreach (var memberId in this.SelectedMembers) {
                    if (!this.MembersPhotoBookId.ContainsKey(memberId)) {
                        this.MembersPhotoBookId.Add(memberId, Guid.NewGuid());
                    }
                }
            }
            else {
                this.SelectedMembersText = "0 Children(s) Selected";
            }

            this.LoadAddMembers = false;
        }

        /// <summary>
        /// Checks run in a fixed order and only the first failure is returned: title, then
        /// selection, then date order. An empty string means the form passed. A whitespace-only
        /// title passes, because only null or empty titles are rejected.
        /// </summary>
        private string ValidateCreatePhotoBookDetails() {
            string errorMessage = string.Empty;

            if (string.IsNullOrEmpty(this.PhotoBookTitle))
            {
                errorMessage = Resx.AppResources.AskforPhotobookTitle;
            }
            else if (this.SelectedMembers == null || this.SelectedMembers.Count == 0)
            {
                errorMessage = Resx.AppResources.NoChildSelected;
            }
            else {
                if (this.FromDate > this.ToDate) {
                    errorMessage = Resx.AppResources.InvalidFromDate;
                }
            }

            return errorMessage;
        }

        /// <summary>
        /// Private, so only this class reads or replaces the map. The constructor assigns it once,
        /// and later changes are made in place by UpdateMembersText.
        /// </summary>
        private Dictionary<Guid, Guid?> MembersPhotoBookId {
            get => this._membersPhotoBookId;
            set {
                if (Equals(this._membersPhotoBookId, value))
                {
                    return;
                }

                this._membersPhotoBookId = value;
                this.OnPropertyChanged(nameof(this.MembersPhotoBookId));
            }
        }
    }
}
