/*
 * Builds and drives an attendance screen for one class, with the current employee's key members in
 * one list and the selected group's other members in another. Init reads the logged-in user, app
 * state groups and members. It strips key members out of every group, wraps members in
 * MemberSummaryModified with attendance defaults, picks the group named by the constructor's class
 * name, and creates all commands. Arriving mode shows the full lists held in _keyMembersFullList
 * and _membersFullList, while departing mode shows only present members filtered from them.
 * Because converted members are cached per group and shared by reference, flag changes made in one
 * view show in every list holding that item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Capture.Mobile.Common;
using Capture.Mobile.Resx;
using Capture.Mobile.Shared.ReadModels;
using Xamarin.Forms;

namespace Capture.Mobile.Views.Attendance
{
    public class AttendancePageModel : CaptureBasePageModel
    {
        /// <summary>
        /// Set once by the constructor; Init matches it against GroupSummary.GroupName to choose
        /// the first group shown.
        /// </summary>
        private string _selectedClassName;

        public string SelectedClassName
        {
            get => _selectedClassName;
            set
            {
                // Each setter in this class returns early on an equal value, so bindings get a
                // change notice only when the value really changes.
                if (string.Equals(_selectedClassName, value)) return;
                _selectedClassName = value;
                OnPropertyChanged(nameof(SelectedClassName));
            }
        }

        /// <summary>
        /// True when none of the app's member summaries has an Id in the current employee's
        /// KeyMemberIds, so the key member list is empty.
        /// </summary>
        private bool _isNoKeyMembers;
        public bool IsNoKeyMembers
        {
            get => _isNoKeyMembers;
            set
            {
                if (_isNoKeyMembers == value) return;
                _isNoKeyMembers = value;
                OnPropertyChanged(nameof(IsNoKeyMembers));
            }
        }

        /// <summary>
        /// Kept in the same order as GroupNames, which is filled from it; group lookups by picker
        /// index go through the name at that index.
        /// </summary>
        private List<GroupSummary> _groups;
        private List<GroupSummary> Groups
        {
            get => _groups;
            set
            {
                // List does not override Equals, so this compares references: a new list with the
                // same groups still raises a change.
                if (Equals(_groups, value)) return;
                _groups = value;
                OnPropertyChanged(nameof(Groups));
            }
        }

        private GroupSummary _selectedGroup;
        public GroupSummary SelectedGroup
        {
            get => _selectedGroup;
            private set
            {
                if (Equals(_selectedGroup, value)) return;
                _selectedGroup = value;
                OnPropertyChanged(nameof(SelectedGroup));
            }
        }

        /// <summary>
        /// Entry i is the GroupName of Groups[i] as filled in Init; with duplicate names, lookups
        /// by name return the first matching group.
        /// </summary>
        private ObservableCollection<string> _groupNames;
        public ObservableCollection<string> GroupNames
        {
            get => _groupNames;
            private set
            {
                if (Equals(_groupNames, value)) return;
                _groupNames = value;
                OnPropertyChanged(nameof(GroupNames));
            }
        }

        /// <summary>
        /// Copy of the app state map from group Id to members, with key members removed from every
        /// list so a key member appears only in KeyMembers.
        /// </summary>
        private Dictionary<Guid, List<MemberSummary>> _membersByGroup;
        private Dictionary<Guid, List<MemberSummary>> MembersByGroup
        {
            get => _membersByGroup;
            set
            {
                if (Equals(_membersByGroup, value)) return;
                _membersByGroup = value;
                OnPropertyChanged(nameof(MembersByGroup));
            }
        }

        private string _selectedGroupName;
        public string SelectedGroupName
        {
            get => _selectedGroupName;
            private set
            {
                if (string.Equals(_selectedGroupName, value)) return;
                _selectedGroupName = value;
                OnPropertyChanged(nameof(SelectedGroupName));
            }
        }

        /// <summary>
        /// Bound picker index; -1 or any value past the end of GroupNames clears the group
        /// selection in SelectedGroupIndexChanged.
        /// </summary>
        private int _selectedGroupIndex;
        public int SelectedGroupIndex
        {
            get => _selectedGroupIndex;
            set
            {
                if (_selectedGroupIndex == value) return;
                _selectedGroupIndex = value;
                OnPropertyChanged(nameof(SelectedGroupIndex));
            }
        }

        private bool _arrivedIsVisible;
        public bool ArrivedIsVisible
        {
            get => _arrivedIsVisible;
            set
            {
                if (_arrivedIsVisible == value) return;
                _arrivedIsVisible = value;
                OnPropertyChanged(nameof(ArrivedIsVisible));
            }
        }

        private bool _isSwipeViewVisible;
        public bool IsSwipeViewVisible
        {
            get => _isSwipeViewVisible;
            set
            {
                if (_isSwipeViewVisible == value) return;
                _isSwipeViewVisible = value;
                OnPropertyChanged(nameof(IsSwipeViewVisible));
            }
        }

        private bool _isListItemVisible;
        public bool IsListItemVisible
        {
            get => _isListItemVisible;
            set
            {
                if (_isListItemVisible == value) return;
                _isListItemVisible = value;
                OnPropertyChanged(nameof(IsListItemVisible));
            }
        }

        private ICommand _dueCommand;
        public ICommand DueCommand
        {
            get => _dueCommand;
            set
            {
                if (Equals(_dueCommand, value)) return;
                _dueCommand = value;
                OnPropertyChanged(nameof(DueCommand));
            }
        }

        private ICommand _arrivedCommand;
        public ICommand ArrivedCommand
        {
            get => _arrivedCommand;
            set
            {
                if (Equals(_arrivedCommand, value)) return;
                _arrivedCommand = value;
                OnPropertyChanged(nameof(ArrivedCommand));
            }
        }

        private ICommand _selectedGroupIndexChanged;
        public ICommand SelectedGroupIndexChanged
        {
            get => _selectedGroupIndexChanged;
            set
            {
                if (Equals(_selectedGroupIndexChanged, value)) return;
                _selectedGroupIndexChanged = value;
                OnPropertyChanged(nameof(SelectedGroupIndexChanged));
            }
        }

        /// <summary>
        /// The key member list on screen; in departing mode it is a filtered copy holding only
        /// present members.
        /// </summary>
        private ObservableCollection<MemberSummaryModified> _keyMembers;
        public ObservableCollection<MemberSummaryModified> KeyMembers
        {
            get => _keyMembers;
            set
            {
                if (Equals(_keyMembers, value)) return;
                _keyMembers = value;
                OnPropertyChanged(nameof(KeyMembers));
            }
        }

        /// <summary>
        /// The selected group's members on screen; like KeyMembers, it is filtered to present
        /// members in departing mode.
        /// </summary>
        private ObservableCollection<MemberSummaryModified> _members;
        public ObservableCollection<MemberSummaryModified> Members
        {
            get => _members;
            set
            {
                if (Equals(_members, value)) return;
                _members = value;
                OnPropertyChanged(nameof(Members));
            }
        }

        /// <summary>
        /// Unfiltered lists that ArrivingCommand restores and DepartingCommand filters; their items
        /// are the same objects as those shown, so flag changes carry over.
        /// </summary>
        private ObservableCollection<MemberSummaryModified> _keyMembersFullList;
        private ObservableCollection<MemberSummaryModified> _membersFullList;
        /// <summary>
        /// Converted members per group Id, built once per group, so IsPresent, HasDeparted and
        /// Reason set in a group survive switching away and back.
        /// </summary>
        private readonly Dictionary<Guid, List<MemberSummaryModified>> _loadedMembersByGroup = new Dictionary<Guid, List<MemberSummaryModified>>();

        /// <summary>
        /// Mode flag; ArrivingCommand and DepartingCommand always set this and IsDepartingSelected
        /// as an opposite pair.
        /// </summary>
        private bool _isArrivingSelected;
        public bool IsArrivingSelected
        {
            get => _isArrivingSelected;
            set
            {
                if (_isArrivingSelected == value) return;
                _isArrivingSelected = value;
                OnPropertyChanged(nameof(IsArrivingSelected));
            }
        }

        private bool _isDepartingSelected;
        public bool IsDepartingSelected
        {
            get => _isDepartingSelected;
            set
            {
                if (_isDepartingSelected == value) return;
                _isDepartingSelected = value;
                OnPropertyChanged(nameof(IsDepartingSelected));
            }
        }

        private ICommand _hasDepartedCommand;
        public ICommand HasDepartedCommand
        {
            get => _hasDepartedCommand;
            set
            {
                if (Equals(_hasDepartedCommand, value)) return;
                _hasDepartedCommand = value;
                OnPropertyChanged(nameof(HasDepartedCommand));
            }
        }

        private ICommand _isPresentCommand;
        public ICommand IsPresentCommand
        {
            get => _isPresentCommand;
            set
            {
                if (Equals(_isPresentCommand, value)) return;
                _isPresentCommand = value;
                OnPropertyChanged(nameof(IsPresentCommand));
            }
        }

        private ICommand _arrivingCommand;
        public ICommand ArrivingCommand
        {
            get => _arrivingCommand;
            set
            {
                if (Equals(_arrivingCommand, value)) return;
                _arrivingCommand = value;
                OnPropertyChanged(nameof(ArrivingCommand));
            }
        }

        private ICommand _departingCommand;
        public ICommand DepartingCommand
        {
            get => _departingCommand;
            set
            {
                if (Equals(_departingCommand, value)) return;
                _departingCommand = value;
                OnPropertyChanged(nameof(DepartingCommand));
            }
        }

        private string _selectedReason;
        /// <summary>
        /// Besides storing the value, the setter writes it as the Reason of ItemSelected and then
        /// clears ItemSelected, so each later reason choice needs a freshly selected item.
        /// </summary>
        public string SelectedReason
        {
            get => _selectedReason;
            set
            {
                if (string.Equals(_selectedReason, value)) return;

                if (ItemSelected != null)
                {
                    // Contains decides which list holds the selected item; when Members does not,
                    // the item is looked up by Id in KeyMembers instead.
                    if(Members.Contains(ItemSelected))
                        Members.Where(x => x.Id == ItemSelected.Id).FirstOrDefault().Reason = value;
                    else
                        KeyMembers.Where(x => x.Id == ItemSelected.Id).FirstOrDefault().Reason = value;
                    ItemSelected = null;
                }

                // Stored even when no item was selected, in which case no member's Reason changes.
                _selectedReason = value;
                OnPropertyChanged(nameof(SelectedReason));
            }
        }

        private ICommand _selectedReasonChanged;
        public ICommand SelectedReasonChanged
        {
            get => _selectedReasonChanged;
            set
            {
                if (Equals(_selectedReasonChanged, value)) return;
                _selectedReasonChanged = value;
                OnPropertyChanged(nameof(SelectedReasonChanged));
            }
        }

        private int _selectedReasonIndex;
        public int SelectedReasonIndex
        {
            get => _selectedReasonIndex;
            set
            {
                if (_selectedReasonIndex == value) return;
                _selectedReasonIndex = value;
                OnPropertyChanged(nameof(SelectedReasonIndex));
            }
        }

        private MemberSummaryModified _itemSelected;
        /// <summary>
        /// The member whose Reason the next SelectedReason change updates; the SelectedReason
        /// setter resets it to null after use.
        /// </summary>
        public MemberSummaryModified ItemSelected
        {
            get => _itemSelected;
            set
            {
                if (Equals(_itemSelected, value)) return;
                _itemSelected = value;
                OnPropertyChanged(nameof(ItemSelected));
            }
        }

        /// <summary>
        /// The class name is only stored here; lists and commands are created by Init, so commands
        /// stay null until Init has run.
        /// </summary>
        public AttendancePageModel(string className)
        {
            SelectedClassName = className;
            ArrivedIsVisible = false;
            IsListItemVisible = true;
            IsSwipeViewVisible = false;
        }

        internal override async Task Init()
        {

            try
            {
                // The logged-in user's Id finds the employee record whose KeyMemberIds decide
                // which members count as key members.
                var userId = CaptureSettings.Instance.LoggedInUser.Id;
                var currentEmployee = App.State.Employees.GetItem(userId);

                // Keeps the order of App.State.MemberSummaries, not the order of KeyMemberIds; an
                // Id with no matching summary is simply absent.
                var memberSummaries =
                    App.State.MemberSummaries.Where(x => currentEmployee.KeyMemberIds.Contains(x.Id)).ToList();

                // Converted key members start not present, not departed and with Reason "Due".
                KeyMembers = new ObservableCollection<MemberSummaryModified>(ConvertToModifiedList(memberSummaries));
                IsNoKeyMembers = memberSummaries.Count == 0;

                // Created before the group check, so GroupNames and Members are empty collections
                // rather than null when there are no groups.
                GroupNames = new ObservableCollection<string>();
                Members = new ObservableCollection<MemberSummaryModified>();

                // When the app state has no group map, MembersByGroup stays null and the later
                // group checks fall through to an empty Members list.
                if (App.State.MembersByGroup != null && App.State.MembersByGroup.Count > 0)
                {
                    // ToDictionary builds a new dictionary, so the entries replaced below change
                    // only this copy; each list is replaced by a new filtered list rather than
                    // edited.
                    MembersByGroup = App.State.MembersByGroup.ToDictionary(c => c.Key, c => c.Value);

                    var keyMemberIds = KeyMembers?.Select(x =>x.Id).ToList();

                    // Keys are copied to a list first so the loop can assign dictionary entries
                    // without enumerating the dictionary it changes.
                    var keys = MembersByGroup.Keys?.ToList();
                    if (keys != null && keys.Count > 0)
                    {
                        foreach (var key in keys)
                        {
                            // Example: a group listing members A, B and C, with B a key member, is
                            // stored as A and C only.
                            if (MembersByGroup[key] != null)
                                MembersByGroup[key] = MembersByGroup[key].Where(x => !keyMemberIds.Contains(x.Id)).ToList();
                        }
                    }
                }
                
                if (App.State.GroupSummaries != null && App.State.GroupSummaries.Count > 0)
                {
                    Groups = App.State.GroupSummaries.ToList();

                    GroupNames.Clear();
                    foreach (GroupSummary group in Groups)
                    {
                        GroupNames.Add(group.GroupName);
                    }

                    // If no group carries the class name, SelectedGroup is null and Guid.Empty is
                    // used as the id for the lookup below.
                    SelectedGroup = Groups.FirstOrDefault(x => x.GroupName == SelectedClassName);

                    var selectedGroupId = SelectedGroup?.Id ?? Guid.Empty;

                    // Keys.Contains is checked before the indexer so a missing group does not
                    // throw; a group emptied by key member removal also counts as having no
                    // members and shows the alert.
                    if (MembersByGroup != null && MembersByGroup.Keys.Contains(selectedGroupId) && MembersByGroup[selectedGroupId].Count > 0)
                    {
                        // Only the first visit converts the group; later visits reuse the same
                        // objects with their current flags.
                        if (!_loadedMembersByGroup.ContainsKey(selectedGroupId))
                            _loadedMembersByGroup[selectedGroupId] = ConvertToModifiedList(MembersByGroup[selectedGroupId].ToList());
                        // The collection copies the cached item references, so filtering Members
                        // later leaves the cache intact while flag toggles still reach it.
                        Members = new ObservableCollection<MemberSummaryModified>(_loadedMembersByGroup[selectedGroupId]);
                    }
                    else
                    {
                        Members = new ObservableCollection<MemberSummaryModified>();

                        await DisplayAlert(AppResources.Attention, AppResources.NoMembers,
                            AppResources.OkButton);
                    }
                }

                // The command parameter must be a boxed Guid member Id; HasDeparted is flipped on
                // the match in Members, or else on the match in KeyMembers.
                HasDepartedCommand = new Command(la =>
                {
                    var id = (Guid)la;
                    if (Members.Any(x => x.Id == id))
                    {
                        Members.Where(x => x.Id == id).FirstOrDefault().HasDeparted =
                            !Members.Where(x => x.Id == id).FirstOrDefault().HasDeparted;
                    }
                    else
                    {
                        KeyMembers.Where(x => x.Id == id).FirstOrDefault().HasDeparted =
                            !KeyMembers.Where(x => x.Id == id).FirstOrDefault().HasDeparted;
                    }
                });

                // Toggling presence also resets Reason from the new state. Example: IsPresent
                // false with Reason "Sickness" becomes IsPresent true with Reason "Arrived", and a
                // second toggle gives false with "Due", so the earlier reason is lost.
                IsPresentCommand = new Command(la =>
                {
                    var id = (Guid) la;
                    if (Members.Any(x => x.Id == id))
                    {
                        Members.Where(x => x.Id == id).FirstOrDefault().IsPresent =
                            !Members.Where(x => x.Id == id).FirstOrDefault().IsPresent;

                        Members.Where(x => x.Id == id).FirstOrDefault().Reason =
                            Members.Where(x => x.Id == id).FirstOrDefault().IsPresent ? "Arrived" : "Due";
                    }
                    else
                    {
                        KeyMembers.Where(x => x.Id == id).FirstOrDefault().IsPresent =
                            !KeyMembers.Where(x => x.Id == id).FirstOrDefault().IsPresent;

                        KeyMembers.Where(x => x.Id == id).FirstOrDefault().Reason =
                            KeyMembers.Where(x => x.Id == id).FirstOrDefault().IsPresent ? "Arrived" : "Due";
                    }

                    // Refreshes the full lists after a toggle in arriving mode. The items are the same objects
                    // that are shown, so Arriving and Departing rebuild from the current presence
                    // flags.
                    if (!IsDepartingSelected)
                    {
                        _keyMembersFullList = KeyMembers;
                        _membersFullList = Members;
                    }
                });

                // Index is mapped to a name and the name to a group; since GroupNames was filled
                // from Groups, the lookup finds a group while both lists are as Init left them.
                SelectedGroupIndexChanged = new Command(async () =>
                {
                    if (SelectedGroupIndex != -1 && GroupNames.Count > SelectedGroupIndex)
                    {
                        SelectedGroupName = GroupNames[SelectedGroupIndex];

                        SelectedGroup = Groups.FirstOrDefault(x => x.GroupName == SelectedGroupName);

                        var selectedGroupId = SelectedGroup.Id;

                        // Same lookup and caching as the initial group in Init, including the
                        // alert when the group has no non-key members.
                        if (MembersByGroup != null && MembersByGroup.Keys.Contains(selectedGroupId) && MembersByGroup[selectedGroupId].Count > 0)
                        {
                            if (!_loadedMembersByGroup.ContainsKey(selectedGroupId))
                                _loadedMembersByGroup[selectedGroupId] = ConvertToModifiedList(MembersByGroup[selectedGroupId].ToList());
                            Members = new ObservableCollection<MemberSummaryModified>(_loadedMembersByGroup[selectedGroupId]);
                        }
                        else
                        {
                            Members = new ObservableCollection<MemberSummaryModified>();

                            await DisplayAlert(AppResources.Attention, AppResources.NoMembers,
                                AppResources.OkButton);
                        }
                    }
                    else
                    {
                        // An index of -1 or past the end clears the selection and shows no
                        // members, without an alert.
                        Members = new ObservableCollection<MemberSummaryModified>();
                        SelectedGroupName = null;
                        SelectedGroup = null;
                    }

                    // In departing mode, a newly chosen group is filtered to present members at
                    // once. The group's unfiltered list is first recorded as the full members list.
                    if (IsDepartingSelected)
                    {
                        _membersFullList = Members;
                        // The key member full list is not reassigned here, so ArrivingCommand
                        // still restores the unfiltered key members; this line filters the key
                        // members currently shown.
                        KeyMembers = new ObservableCollection<MemberSummaryModified>(KeyMembers.Where(x =>x.IsPresent).ToList());
                        Members = new ObservableCollection<MemberSummaryModified>(Members.Where(x => x.IsPresent).ToList());
                    }
                    else
                    {
                        // In arriving mode the newly shown lists become the full lists that
                        // DepartingCommand filters later.
                        _keyMembersFullList = KeyMembers;
                        _membersFullList = Members;
                    }
                });

                // Rebuilds both shown lists as new collections from the full lists, undoing any
                // departing filter.
                ArrivingCommand = new Command(async () =>
                {
                    IsArrivingSelected = true;
                    IsDepartingSelected = false;

                    KeyMembers = new ObservableCollection<MemberSummaryModified>(_keyMembersFullList);
                    Members = new ObservableCollection<MemberSummaryModified>(_membersFullList);
                });

                // Filters the full lists to members with IsPresent set. Example: full members A
                // present, B absent and C present show as A and C; HasDeparted does not affect the
                // filter.
                DepartingCommand = new Command(async () =>
                {
                    IsDepartingSelected = true;
                    IsArrivingSelected = false;

                    KeyMembers = new ObservableCollection<MemberSummaryModified>(_keyMembersFullList.Where(x => x.IsPresent));
                    Members = new ObservableCollection<MemberSummaryModified>(_membersFullList.Where(x => x.IsPresent));
                });

                SelectedReasonChanged = new Command(async () =>
                {
                });

                // Init leaves the page in arriving mode with the full lists pointing at the same
                // collections now on screen.
                IsArrivingSelected = true;
                _keyMembersFullList = KeyMembers;
                _membersFullList = Members;
            }
            catch (Exception)
            {
            }

            // Runs even when the setup above threw, because the exception is caught before this
            // line.
            await base.Init();
        }

        /// <summary>
        /// Copies each summary's fields into a new MemberSummaryModified and sets attendance
        /// defaults: not present, not departed, Reason "Due", and its own collection of three
        /// absence reasons. An empty input gives an empty list, and a null input makes Select throw
        /// ArgumentNullException.
        /// </summary>
        private List<MemberSummaryModified> ConvertToModifiedList(List<MemberSummary> members)
        {
            return new List<MemberSummaryModified>(members.Select(member => new MemberSummaryModified
            {
                Avatar = member.Avatar,
                Code = member.Code,
                DateCreated = member.DateCreated,
                DateJoined = member.DateJoined,
                DateLeft = member.DateLeft,
                DateOfBirth = member.DateOfBirth,
                ForeName = member.ForeName,
                Gender = member.Gender,
                GroupIds = member.GroupIds,
                HasDeparted = false,
                Id = member.Id,
                IsDeleted = member.IsDeleted,
                IsEnabled = member.IsEnabled,
                IsPresent = false,
                KeyPeopleIds = member.KeyPeopleIds,
                OtherInformation = member.OtherInformation,
                Reference = member.Reference,
                SpecialRequirements = member.SpecialRequirements,
                SurName = member.SurName,
                Reason = "Due",
                Reasons = new ObservableCollection<string>
                {
                    "Sickness",
                    "Holiday",
                    "Other"
                }
            }));
        }
    }
}
