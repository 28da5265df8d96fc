/*
 * Backs a screen for composing a text message to a chosen group, a set of members and a set of
 * employees. Init builds the group picker from the app state's active groups. It puts a synthetic
 * "All" entry first and mirrors every group name into GroupNames in the same order, so picker
 * positions match Groups. Only then does it create GroupIndexChanged, which turns SelectedIndex
 * back into a GroupSummary. OnNavigateAway, the constructor and DiscardTexting each reset the
 * selection state, and DiscardTexting then leaves for the timeline. Every property setter raises a
 * change notification only when the new value differs from the stored one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Capture.Mobile.Common;
using Capture.Mobile.Controls;
using Capture.Mobile.Resx;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using Xamarin.Forms;

namespace Capture.Mobile.Views.SmsEmail
{
    public class SmsPageModel: CaptureBasePageModel
    {
        #region member variables

        /// <summary>
        /// Raw copy of the state's group summaries taken in Init, before filtering; Groups holds
        /// the filtered list that the picker uses.
        /// </summary>
        public List<GroupSummary> _groups;

		private bool    _loading;
        private int     _selectedIndex;

        private ICommand _groupIndexChanged;
        private ICommand _tagMembers;
        private ICommand _tagEmployees;

        /// <summary>
        /// Backs Groups and starts null, so the first Init creates the list.
        /// </summary>
        private List<GroupSummary> _groupList;
        private ObservableCollection<string> _groupNames;
        private GroupSummary _groupSelected;

        /// <summary>
        /// Starts as an empty list rather than null, so AddEmployee and DeleteEmployee can query it
        /// before Init runs.
        /// </summary>
        private List<EmployeeSummary> _teacherList = new List<EmployeeSummary>();
        private List<WrappedSelection<MemberSummary>> _wrappedItems;
        private List<WrappedSelection<EmployeeSummary>> _empWrappedItems;

        private bool _isSmsGrid =  true;
        private bool _smsPageLoaded;

        /// <summary>
        /// Backs StudentItem and starts empty for the same reason as the employee list, so
        /// DeleteMember can query it at any time.
        /// </summary>
        private List<MemberSummary> _students = new List<MemberSummary>();

        private string _selectedGroupName;
        private string _selectedStudentName;
        private string _selectedTeacherName;
        private string _message;
        private ImageSource _image;

        public string WrapType = "";
        /// <summary>
        /// Raised with true once Init has finished its own setup and awaited the base Init.
        /// </summary>
        public event EventHandler<bool> ModelReady;


        #endregion

		public bool Loading {
            get { return _loading; }
            set
            {
                if (_loading == value)
                    return;

                _loading = value;
                OnPropertyChanged(nameof(Loading));
            }
        }

        /// <summary>
        /// A value of -1 means no group is picked; GroupIndexChanged uses this value to index
        /// GroupNames.
        /// </summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (_selectedIndex == value)
                    return;

                _selectedIndex = value;
                OnPropertyChanged(nameof(SelectedIndex));
            }
        }

        public ICommand GroupIndexChanged
        {
            get { return _groupIndexChanged; }
            set
            {
                if (Equals(_groupIndexChanged, value))
                    return;

                _groupIndexChanged = value;
                OnPropertyChanged(nameof(GroupIndexChanged));
            }
        }

        public ICommand TagMembers
        {
            get { return _tagMembers; }
            set
            {
                if (Equals(_tagMembers, value))
                    return;

                _tagMembers = value;
                OnPropertyChanged(nameof(TagMembers));
            }
        }

        public ICommand TagEmployees
        {
            get { return _tagEmployees; }
            set
            {
                if (Equals(_tagEmployees, value))
                    return;

                _tagEmployees = value;
                OnPropertyChanged(nameof(TagEmployees));
            }
        }

        public List<GroupSummary> Groups
        {
            get { return _groupList; }
            set
            {
                if (Equals(_groupList, value))
                    return;

                _groupList = value;
                OnPropertyChanged(nameof(Groups));
            }
        }

        public ObservableCollection<string> GroupNames
        {
            get { return _groupNames; }
            set
            {
                if (Equals(_groupNames, value))
                    return;

                _groupNames = value;
                OnPropertyChanged(nameof(GroupNames));
            }
        }

        public GroupSummary GroupSelected
        {
            get { return _groupSelected; }
            set
            {
                if (Equals(_groupSelected, value))
                    return;

                _groupSelected = value;
                OnPropertyChanged(nameof(GroupSelected));
            }
        }

        public List<EmployeeSummary> TeacherList
        {
            get { return _teacherList; }
            set
            {
                if (Equals(_teacherList, value))
                    return;

                _teacherList = value;
                OnPropertyChanged(nameof(TeacherList));
            }
        }

        public List<WrappedSelection<MemberSummary>> WrappedItems
        {
            get { return _wrappedItems; }
            set
            {
                if (Equals(_wrappedItems, value))
                    return;

                _wrappedItems = value;
                OnPropertyChanged(nameof(WrappedItems));
            }
        }

        public List<WrappedSelection<EmployeeSummary>> EmpWrappedItems
        {
            get { return _empWrappedItems; }
            set
            {
                if (Equals(_empWrappedItems, value))
                    return;

                _empWrappedItems = value;
                OnPropertyChanged(nameof(EmpWrappedItems));
            }
        }

        public bool smsGrid
        {
            get { return _isSmsGrid; }
            set
            {
                if (_isSmsGrid == value)
                    return;

                _isSmsGrid = value;
                OnPropertyChanged(nameof(smsGrid));
            }
        }

        public bool SmsPageLoaded
        {
            get { return _smsPageLoaded; }
            set
            {
                if (_smsPageLoaded == value)
                    return;

                _smsPageLoaded = value;
                OnPropertyChanged(nameof(SmsPageLoaded));
            }
        }

        public List<MemberSummary> StudentItem
        {
            get { return _students; }
            set
            {
                if (Equals(_students, value))
                    return;

                _students = value;
                OnPropertyChanged(nameof(StudentItem));
            }
        }

        public string SelectedGroupName
        {
            get { return _selectedGroupName; }
            set
            {
                // Ordinal comparison, so a change only in letter case still counts as a new value
                // and raises the notification.
                if (string.Equals(_selectedGroupName, value, StringComparison.Ordinal))
                    return;

                _selectedGroupName = value;
                OnPropertyChanged(nameof(SelectedGroupName));
            }
        }

        public string SelectedStudentName
        {
            get { return _selectedStudentName; }
            set
            {
                if (string.Equals(_selectedStudentName, value, StringComparison.Ordinal))
                    return;

                _selectedStudentName = value;
                OnPropertyChanged(nameof(SelectedStudentName));
            }
        }

        public string SelectedTeacherName
        {
            get { return _selectedTeacherName; }
            set
            {
                if (string.Equals(_selectedTeacherName, value, StringComparison.Ordinal))
                    return;

                _selectedTeacherName = value;
                OnPropertyChanged(nameof(SelectedTeacherName));
            }
        }

        public string Message
        {
            get { return _message; }
            set
            {
                if (string.Equals(_message, value, StringComparison.Ordinal))
                    return;

                _message = value;
                OnPropertyChanged(nameof(Message));
            }
        }

        public ImageSource Image
        {
            get{ return _image; }
            set
            {
                if (Equals(_image, value))
                    return;

                _image = value;
                OnPropertyChanged(nameof(Image));
            }
        }

        /// <summary>
        /// Clears the lists in place, so Groups, StudentItem and TeacherList keep their instances
        /// for the next Init. GroupNames is set to null so Init builds it again. Unlike
        /// DiscardTexting, this leaves SelectedGroupName and Image unchanged.
        /// </summary>
        internal override void OnNavigateAway()
        {
            SelectedIndex = -1;
            Groups?.Clear();
            WrappedItems?.Clear();
            StudentItem?.Clear();
            EmpWrappedItems?.Clear();
            TeacherList?.Clear();
            Message = null;
            SelectedStudentName = null;
            SelectedTeacherName = null;

            if (GroupSelected != null)
                GroupSelected = null;

            if (GroupNames != null)
                GroupNames = null;
        }

        public SmsPageModel()
        {
            // The backing field starts at 0, so setting -1 here does raise a notification. Groups,
            // WrappedItems, EmpWrappedItems and GroupNames are still null at this point, so their
            // resets do nothing; StudentItem and TeacherList are the empty lists from their field
            // initializers.
            SelectedIndex = -1;
            Groups?.Clear();
			WrappedItems?.Clear();
            StudentItem?.Clear();
            EmpWrappedItems?.Clear();
            TeacherList?.Clear();
            Message = null;

            SelectedStudentName = null;
            SelectedTeacherName = null;
            if (GroupSelected != null)
               GroupSelected = null;
            if (GroupNames != null)
               GroupNames = null;
        }

        internal override async Task Init()
        {
            Loading = false;
			Image = ResourceImage.ObservationAddMember;

            // Casting null gives null, so this only skips the setup when there is no current
            // application; a current application of another type would make the cast throw.
            if ((App)Application.Current != null)
            {
                var state = App.State;
                if (state != null)
                {
                    // ToList copies the summaries into a new list, so filtering below never
                    // changes the state's own collection.
                    _groups = state.GroupSummaries.ToList();
                    if (_groups != null)
                    {
                        // Keeps a group only if it is active, has a real Id and has a non-empty
                        // name; Guid.Empty is reserved for the synthetic "All" entry. Example: A
                        // (active), B (inactive) and C (active, blank name) leave only A.
                        var list = _groups.Where(x => x.IsActive && x.Id != Guid.Empty && !string.IsNullOrEmpty(x.GroupName)).ToList();
                        // An existing list is reused and appended to rather than replaced, so
                        // entries from an earlier Init stay unless something cleared the list
                        // first.
                        if (Groups == null)
                            Groups = new List<GroupSummary>(); 
						// "All" goes in only when at least one group passed the filter. Example:
						// filtered [A, D] gives Groups [All, A, D] and GroupNames ["All", "A",
						// "D"]. With no groups passing, both lists end up empty.
						if (list.Any())
							Groups.Add(new GroupSummary { Id = Guid.Empty, GroupType = GroupType.Standard, GroupName = "All" });
						
						foreach (var item in list)
                            Groups.Add(item);

						// A fresh collection filled in Groups order, so position i in the picker
						// names Groups[i].
						GroupNames = new ObservableCollection<string>();
                        foreach (var list1 in Groups)
                            GroupNames.Add(list1.GroupName);
                    }
                    else
                    {
                        // The placeholder name has no matching GroupSummary, so choosing it leaves
                        // GroupSelected null.
                        Groups = new List<GroupSummary>();
                        GroupNames = new ObservableCollection<string> { AppResources.PleaseSelectGroup };
                    }
                }
            }

            await base.Init();
            // Handlers run before GroupIndexChanged is assigned below, so on the first Init they
            // still see a null command.
            ModelReady?.Invoke(this, true);
            Loading = false;

            // Looks the group up by name rather than by position, taking the first group whose
            // name matches. When the command runs, SelectedIndex must be a valid index into
            // GroupNames, because -1 or a stale index makes the indexer throw.
            GroupIndexChanged = new Command(() => GroupSelected =
                Groups.FirstOrDefault(x => x.GroupName == GroupNames[SelectedIndex]));
		}

        /// <summary>
        /// Skips a member whose Id is already listed. Example: if a member with Id X is present,
        /// adding another object with Id X changes nothing. The inner Contains check compares with
        /// the type's own equality as well.
        /// </summary>
        public void AddMember(MemberSummary member)
        {
            if (StudentItem == null || StudentItem.All(m => m.Id != member.Id))
            {
                if (StudentItem == null)
                    StudentItem = new List<MemberSummary>();
                if (!StudentItem.Contains(member))
                    StudentItem.Add(member);
            }
        }

        /// <summary>
        /// Removes the first entry with the given Id; since AddMember keeps Ids unique, that is the
        /// only one. An unknown Id leaves the list unchanged. StudentItem must not be null here.
        /// </summary>
        public void DeleteMember(Guid memberId)
        {
            if (StudentItem.Any(x => x.Id == memberId))
            {
                StudentItem.Remove(StudentItem.FirstOrDefault(x => x.Id == memberId));
            }
        }

        /// <summary>
        /// Same Id-based duplicate guard as AddMember, applied to the employee list.
        /// </summary>
        public void AddEmployee(EmployeeSummary employee)
        {
            if (TeacherList == null || TeacherList.All(m => m.Id != employee.Id))
            {
                if (TeacherList == null)
                    TeacherList = new List<EmployeeSummary>();
                if (!TeacherList.Contains(employee))
                    TeacherList.Add(employee);
            }
        }

        /// <summary>
        /// Removes the employee with the given Id, or does nothing if no entry has it. TeacherList
        /// must not be null here.
        /// </summary>
        public void DeleteEmployee(Guid employeeId)
        {
            if (TeacherList.Any(x => x.Id == employeeId))
            {
                TeacherList.Remove(TeacherList.FirstOrDefault(x => x.Id == employeeId));
            }
        }

        /// <summary>
        /// Performs the same reset as OnNavigateAway, also clears SelectedGroupName, and then
        /// navigates to the timeline.
        /// </summary>
        internal async Task DiscardTexting()
        {
            SelectedGroupName = null;
            SelectedIndex = -1;
            Groups?.Clear();
		    WrappedItems?.Clear();
            StudentItem?.Clear();
		    EmpWrappedItems?.Clear();
            TeacherList?.Clear();
            Message = null;

            SelectedStudentName = null;
            SelectedTeacherName = null;
            if (GroupSelected != null)
            {
                GroupSelected = null;
            }
            if (GroupNames != null)
			{
                GroupNames = null;
			}

            // Navigation comes last, so the cleared state is already in place before the timeline
            // page model takes over.
            await this.SafeNavigate<TimelineViewModel>(null);

        }
    }
}
