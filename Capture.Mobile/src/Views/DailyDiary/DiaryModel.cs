/*
 * Runs the daily diary page for one member: it shows that member's diary entries for a chosen day
 * and offers commands to add, edit, view and page through them. The constructor fixes today's date
 * and the logged-in user. Init then works out the user's edit rights from their roles, builds the
 * six add-entry buttons and loads the entries, and only after that creates the four commands.
 * LoadEntries keeps the raw service result in _diaryEntries and publishes a mapped, display-ready
 * copy in Entries. Editing later looks the raw entry up again by Id in _diaryEntries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Capture.Mobile.Common;
using Capture.Mobile.Services;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.ViewModels;
using Capture.Mobile.ViewModels.Extensions;
using WELVOTO.Mobile.Core.DependencyServices;
using DLToolkit.Forms.Controls;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamvvm;
using Microsoft.AppCenter.Analytics;
using Plugin.DeviceInfo;
using Xamarin.Essentials;

namespace Capture.Mobile.Views.DailyDiary
{
    public class DiaryModel : CaptureBasePageModel
    {
        #region Private Fields

        private readonly IDiaryService _diaryService;
        private readonly IImageHelper _imageHelper;
        private bool _isRefreshing;
        /// <summary>
        /// Raw entries from the last load, covering the whole UTC date range fetched rather than
        /// only the local day shown. It starts empty, so the first load checks connectivity, and
        /// EditEntryCommand searches it by Id.
        /// </summary>
        private List<IDiaryEntry> _diaryEntries = new List<IDiaryEntry>();
        private readonly EmployeeSummary _loggedInUser;
        /// <summary>
        /// Set in Init; senior teachers and admins may edit every entry, not only their own.
        /// </summary>
        private bool _isAdminOrSenior;
        #endregion

        #region Public Properties

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                if (_isRefreshing == value)
                    return;
                _isRefreshing = value;
                OnPropertyChanged();
            }
        }

        private int rowHeight;

        /// <summary>
        /// Set once in Init: 150 when the page is editable, 0 otherwise.
        /// </summary>
        public int RowHeight
        {
            get { return rowHeight; }
            private set
            {
                if (rowHeight == value)
                    return;
                rowHeight = value;
                OnPropertyChanged();
            }
        }

        public ImageSource EditEntryIcon { get; } = ResourceImage.IconEdit;

        /// <summary>
        /// Set in the constructor: Android loads a drawable file, other platforms a shared resource
        /// image.
        /// </summary>
        public ImageSource PlaceholderIcon { get; }

        public MemberSummary Member { get; }

        private ObservableCollection<NavigationItem> navigationItems;

        public ObservableCollection<NavigationItem> NavigationItems
        {
            get { return navigationItems; }
            private set
            {
                if (Equals(navigationItems, value))
                    return;
                navigationItems = value;
                OnPropertyChanged();
            }
        }

        private ObservableCollection<DiaryEntryEntity> entries;

        public ObservableCollection<DiaryEntryEntity> Entries
        {
            get { return entries; }
            private set
            {
                if (Equals(entries, value))
                    return;
                entries = value;

                // HasNoEntries is derived from this collection, so its change is raised here. It
                // refreshes only when the collection is replaced, as LoadEntries does, not when
                // items are added to the existing one.
                OnPropertyChanged(nameof(HasNoEntries));
                OnPropertyChanged(nameof(Entries));
            }
        }

        public bool HasNoEntries => Entries == null || Entries.Count == 0;

        /// <summary>
        /// Set once at construction, time of day included; it caps how far forward SelectedDate can
        /// move.
        /// </summary>
        public DateTime CurrentDate { get; }

        private DateTime selectedDate;

        public DateTime SelectedDate
        {
            get { return selectedDate; }
            set
            {
                if (DateTime.Equals(selectedDate, value))
                    return;
                selectedDate = value;
                OnPropertyChanged();
            }
        }

        private ICommand changeDayCommand;

        public ICommand ChangeDayCommand
        {
            get { return changeDayCommand; }
            private set
            {
                if (Equals(changeDayCommand, value))
                    return;
                changeDayCommand = value;
                OnPropertyChanged();
            }
        }

        private ICommand refreshCommand;

        public ICommand RefreshCommand
        {
            get { return refreshCommand; }
            private set
            {
                if (Equals(refreshCommand, value))
                    return;
                refreshCommand = value;
                OnPropertyChanged();
            }
        }

        private ICommand viewAttachmentCommand;

        public ICommand ViewAttachmentCommand
        {
            get { return viewAttachmentCommand; }
            private set
            {
                if (Equals(viewAttachmentCommand, value))
                    return;
                viewAttachmentCommand = value;
                OnPropertyChanged();
            }
        }

        private ICommand editEntryCommand;

        public ICommand EditEntryCommand
        {
            get { return editEntryCommand; }
            private set
            {
                if (Equals(editEntryCommand, value))
                    return;
                editEntryCommand = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Constructor

        public DiaryModel(MemberSummary member)
        {
            Member = member;

            CurrentDate = DateTime.Now;
            SelectedDate = CurrentDate;

            _diaryService = new DiaryService();
            _imageHelper = DependencyService.Get<IImageHelper>();

            _loggedInUser = CaptureSettings.Instance.LoggedInUser;

            Entries = new ObservableCollection<DiaryEntryEntity>();

            PlaceholderIcon = Device.RuntimePlatform == Device.Android
                ? ImageSource.FromFile("drawable/placeholder.png")
                : ResourceImage.PlaceholderImage;
        }

        #endregion

        #region Methods

        internal override async Task Init()
        {
            // Loading stays true until the first load and all commands are in place. LoadEntries
            // returns early rather than throwing when there is no connection or no member, so the
            // flag is still reset below in those cases.
            Loading = true;

            _isAdminOrSenior = _loggedInUser.Roles.Contains(OrganisationRole.SeniorTeacher) ||
                               _loggedInUser.Roles.Contains(OrganisationRole.Admin);

            // Carers also get editing on the page, but only for entries they created (see
            // MapToDiaryEntryEntities). Nothing here sets IsEditable back to false.
            if (_isAdminOrSenior || _loggedInUser.Roles.Contains(OrganisationRole.Carer))
                IsEditable = true;

            RowHeight = IsEditable ? 150 : 0;

            // navigation items
            NavigationItems = new ObservableCollection<NavigationItem>
            {
                new NavigationItem
                {
                    // Each button opens DiaryEntryModel for a new entry of its type on
                    // SelectedDate, with no existing entry passed.
                    BackgroundColour = "#ffffff00",
                    Icon = ResourceImage.ArrivedIcon,
                    Label = Resx.AppResources.Arrived,
                    NavigationCommand = new Command(async param => await RedirectToEntryComponent(DiaryEntryType.Arrival))
                },

                new NavigationItem
                {
                    BackgroundColour = "#ffffff00",
                    Icon = ResourceImage.ChangedIcon,
                    Label = Resx.AppResources.Changed,
                    NavigationCommand = new Command(async param => await RedirectToEntryComponent(DiaryEntryType.Nappy))
                },
                new NavigationItem
                {
                    BackgroundColour = "#ffffff00",
                    Icon = ResourceImage.UpdateIcon,
                    Label = Resx.AppResources.Update,
                    NavigationCommand = new Command(async param => await RedirectToEntryComponent(DiaryEntryType.General))
                },
                new NavigationItem
                {
                    BackgroundColour = "#ffffff00",
                    Icon = ResourceImage.FoodIcon,
                    Label = Resx.AppResources.Food,
                    NavigationCommand = new Command(async param => await RedirectToEntryComponent(DiaryEntryType.Food))
                },
                new NavigationItem
                {
                    BackgroundColour = "#ffffff00",
                    Icon = ResourceImage.SleepIcon,
                    Label = Resx.AppResources.Sleep,
                    NavigationCommand = new Command(async param => await RedirectToEntryComponent(DiaryEntryType.Sleep))
                },
                new NavigationItem
                {
                    BackgroundColour = "#ffffff00",
                    Icon = ResourceImage.DepartedIcon,
                    Label = Resx.AppResources.Departed,
                    NavigationCommand = new Command(async param => await RedirectToEntryComponent(DiaryEntryType.Departure))
                }
            };

            // Entries load before the commands below exist, so those commands stay null until this
            // first load finishes.
            await LoadEntries();

            ChangeDayCommand = new Command(param =>
            {
                // The parameter must be the text "True" or "False", in any case as bool.TryParse
                // allows; any other value does nothing.
                if (param is string direction && bool.TryParse(direction, out bool next))
                {
                    DateTime newDate = next ? SelectedDate.AddDays(1) : SelectedDate.AddDays(-1);

                    // Forward moves stop at today. If today is selected, "True" gives tomorrow,
                    // which is replaced by CurrentDate itself, so the date does not change. This
                    // command changes only SelectedDate and does not reload entries.
                    if (newDate.Date > CurrentDate.Date)
                        newDate = CurrentDate;

                    SelectedDate = newDate;
                }
            });

            RefreshCommand = new Command(async () =>
            {
                // Clearing first makes LoadEntries run its connectivity check again before
                // fetching.
                _diaryEntries.Clear();
                await LoadEntries();
            });

            ViewAttachmentCommand = new BaseCommand(async (param) =>
            {
                // Only Update entries carry attachments; other types and Update entries without
                // one are ignored.
                if (param is DiaryEntryEntity entry && entry.EntryType == DiaryEntryType.General &&
                    entry.Attachment != null)
                {
                    Artifact attachment = entry.Attachment;

                    if (attachment.FileType == FileType.Image || attachment.FileType == FileType.Video)
                    {
                        Guid preselectedId = attachment.Id;
                        // Images and videos open full screen as a one-item gallery preselected on
                        // that attachment. Any other file type is opened from its Url in the
                        // system browser.
                        IBasePage<FullScreenModel> newPage = this.GetPageFromCache(
                            new FullScreenModel(preselectedId, new ObservableCollection<Artifact> {attachment}));

                        await this.PushModalPageAsync(newPage);
                    }
                    else
                    {
                        await Browser.OpenAsync(attachment.Url);
                    }
                }
            });

            EditEntryCommand = new BaseCommand(async param =>
            {
                if (param is DiaryEntryEntity entry)
                {
                    // The display row lacks the full data, so the raw entry from the last load is
                    // found by Id and passed with its type to the entry page. Nothing happens if
                    // it is no longer in _diaryEntries.
                    IDiaryEntry data = _diaryEntries?.Find(x => x.Id == entry.Id);

                    if (data != null)
                        await RedirectToEntryComponent(data.Type, data);
                }
            });

            Loading = false;
            await base.Init();
        }

        bool isNextDateEnabled;

        public bool IsNextDateEnabled
        {
            get { return isNextDateEnabled; }
            private set
            {
                if (isNextDateEnabled == value)
                    return;
                isNextDateEnabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True only while the selected day is before today: yesterday gives true, today gives
        /// false. The SelectedDate setter does not recompute it, so this has to be called after a
        /// date change.
        /// </summary>
        public void SetIsNextDateEnabled() => IsNextDateEnabled = SelectedDate.Date < CurrentDate.Date;

        public async Task LoadEntries()
        {
            // The connectivity check applies only when nothing is cached, so a reload while
            // entries are held skips it. A failed check shows an alert and leaves Entries as it
            // was.
            if (_diaryEntries == null || _diaryEntries.Count == 0)
            {
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await DisplayAlert(Resx.AppResources.NoInternet, Resx.AppResources.InternetConnectionErrorMsg,
                        Resx.AppResources.OkButton);

                    return;
                }
            }

            if (Member == null)
            {
                await DisplayAlert(Resx.AppResources.Attention, Resx.AppResources.MemberNotFound, Resx.AppResources.OkButton);

                return;
            }

            // Set only after both checks pass, so the early returns never turn the refresh
            // indicator on.
            IsRefreshing = true;

            // The local day, from midnight to 23:59:59, is converted to UTC. For example, at
            // UTC+10 on 5 March, startTime is 4 March 14:00 UTC and endTime is 5 March 13:59:59
            // UTC.
            var startTime = SelectedDate.Date.ToUniversalTime();
            var endTime = SelectedDate.Date.AddHours(23).AddMinutes(59).AddSeconds(59).ToUniversalTime();
            // The service is asked for whole UTC dates (4 and 5 March in that example), which can
            // span more than the local day; the filter below narrows the result back.
            List<IDiaryEntry> data = await _diaryService.ListDiaryEntriesByDate(Member.Id, startTime.Date, endTime.Date);

            // A null result is stored as an empty list, so the Id lookup and the next connectivity
            // check still work.
            _diaryEntries = data ?? new List<IDiaryEntry>();

            // Only the filtered entries are mapped, while _diaryEntries keeps all of them. The
            // comparisons are strict, so an entry recorded exactly at startTime or endTime is left
            // out.
            var results = await MapToDiaryEntryEntities(_diaryEntries.Where(s =>
                s.DateRecorded > startTime && s.DateRecorded < endTime).ToList()) ?? new List<DiaryEntryEntity>();

            Entries = new ObservableCollection<DiaryEntryEntity>(results);

            IsRefreshing = false;
        }

        private async Task RedirectToEntryComponent(DiaryEntryType entryType, IDiaryEntry entry = null)
        {
            // The entry is null for a new entry from the navigation buttons and is the raw
            // existing entry when editing. SelectedDate is passed along as the entry's day.
            await this.SafeNavigate(new DiaryEntryModel(Member, entryType, SelectedDate, entry));
        }

        /// <summary>
        /// Each type maps to the same icon its navigation button uses in Init; any other type gets
        /// no icon.
        /// </summary>
        private static ImageSource GetEntryTypeIcon(DiaryEntryType type)
        {
            switch (type)
            {
                case DiaryEntryType.Arrival:
                    return ResourceImage.ArrivedIcon;

                case DiaryEntryType.Nappy:
                    return ResourceImage.ChangedIcon;

                case DiaryEntryType.Food:
                    return ResourceImage.FoodIcon;

                case DiaryEntryType.General:
                    return ResourceImage.UpdateIcon;

                case DiaryEntryType.Sleep:
                    return ResourceImage.SleepIcon;

                case DiaryEntryType.Departure:
                    return ResourceImage.DepartedIcon;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Builds one display row per entry, in input order. The row text depends on the entry's
        /// concrete class. An entry of an unlisted class still gets a row holding only its Id,
        /// type, icon, time and edit flag.
        /// </summary>
        private async Task<List<DiaryEntryEntity>> MapToDiaryEntryEntities(List<IDiaryEntry> entries)
        {
            List<DiaryEntryEntity> entities = new List<DiaryEntryEntity>();

            foreach (var data in entries)
            {
                // 12-hour local time with an AM/PM designator: 14:05 becomes "02:05 PM", with the
                // designator text following the current culture.
                var entryTime = $"{data.DateRecorded.ToLocalTime():hh:mm tt}";
                // A row is editable only if the page is editable and the user is a senior teacher
                // or admin or created the entry, so a carer edits only their own entries.
                DiaryEntryEntity entity = new DiaryEntryEntity
                {
                    Id = data.Id,
                    EntryType = data.Type,
                    EntryTypeIcon = GetEntryTypeIcon(data.Type),
                    EntryTime = entryTime,
                    IsEditable = IsEditable && (_isAdminOrSenior || _loggedInUser.UserId == data.CreatedByUserId)
                };

                if (data is DiaryArrivalEntry)
                {
                    // For arrivals and departures the time goes into the title and EntryTime is
                    // cleared, so the time appears only in the title.
                    entity.EntryTypeName = "Arrived at " + entryTime;
                    entity.EntryTime = null;
                    entity.IsAttachmentVisible = false;
                }
                else
                    if (data is DiaryDepartureEntry)
                    {
                        entity.EntryTypeName = "Departed at " + entryTime;
                        entity.EntryTime = null;
                        entity.IsAttachmentVisible = false;
                    }
                    else
                        if (data is DiaryNappyEntry nappyEntry)
                        {
                            entity.EntryTypeName = "Nappy Change";
                            // The nappy state's enum name is shown unchanged.
                            entity.State = nappyEntry.NappyState.ToString();
                            entity.IsAttachmentVisible = false;
                        }
                        else
                            if (data is DiaryFoodEntry foodEntry)
                            {
                                entity.EntryTypeName = data.Type.ToString();
                                // The quantity's enum name is lowercased into the sentence. The
                                // description, prefixed with the member's name, is set only when
                                // it has non-blank text.
                                entity.State = $"{Member.FullName} ate {foodEntry.FoodQuantity.ToString().ToLower()} food";

                                if (!string.IsNullOrWhiteSpace(foodEntry.Description))
                                    entity.Description = $"{Member.FullName} {foodEntry.Description}";

                                entity.IsAttachmentVisible = false;
                            }
                            else
                                if (data is DiaryGeneralEntry generalEntry)
                                {
                                    entity.EntryTypeName = "Update";
                                    entity.Description = generalEntry.Description;

                                    // App state keeps the Ids of Update entries whose upload is
                                    // pending. Once such an entry comes back with an attachment,
                                    // its Id is removed and the set is saved again.
                                    var uploads = App.State.DiaryUploads;

                                    if (generalEntry.Attachments != null && generalEntry.Attachments.Count > 0)
                                    {
                                        entity.IsAttachmentVisible = true;
                                        // Only the first attachment is mapped and shown.
                                        var attachment = generalEntry.Attachments.First();
                                        Artifact artifact = await attachment.MapArtifactReadModelToViewModel(_imageHelper);
                                        artifact.ThumbnailImageSource = artifact.GetThumbnail();
                                        entity.Attachment = artifact;

                                        if (uploads.Contains(data.Id))
                                        {
                                            uploads.Remove(data.Id);
                                            App.State.Set(uploads);
                                        }
                                    }
                                    else if (CrossDeviceInfo.Current.Platform == Plugin.DeviceInfo.Abstractions.Platform.iOS)
                                    {
                                        if (uploads.Contains(data.Id) && entity.Attachment != null)
                                            entity.Attachment.ThumbnailImageSource = ImageSource.FromResource("Capture.Common.Resources.placeholder.png");
                                    }
                                }
                                else
                                    if (data is DiarySleepEntry sleepEntry)
                                    {
                                        entity.EntryTypeName = data.Type.ToString();
                                        // Integer division splits the minutes: 135 gives "2 hours
                                        // 15 minutes", and 45 gives "0 hours 45 minutes".
                                        entity.Description =
                                            $"{Member.FullName} slept for {sleepEntry.DurationMinutes / 60} hours {sleepEntry.DurationMinutes % 60} minutes";
                                        entity.IsAttachmentVisible = false;
                                    }

                entities.Add(entity);
            }

            return entities;
        }

        private bool loading;

        /// <summary>
        /// Busy flag for the page, true for the duration of Init.
        /// </summary>
        public bool Loading
        {
            get { return loading; }
            set
            {
                if (loading == value)
                    return;
                loading = value;
                OnPropertyChanged();
            }
        }

        private bool isEditable;

        /// <summary>
        /// Page-level edit right, set only in Init. It also caps each row's IsEditable and decides
        /// RowHeight.
        /// </summary>
        public bool IsEditable
        {
            get => isEditable;
            private set
            {
                if (isEditable == value)
                    return;

                isEditable = value;
                OnPropertyChanged();
            }
        }

        #endregion
    }
}
