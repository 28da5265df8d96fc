/*
 * View model behind an email-composing page. Init copies groups from the app state into a picker
 * list, puts a synthetic "All" entry first, and only then creates the command that maps a picked
 * index back to a group. The user can then attach files through the file picker and collect member
 * and employee recipients, each deduplicated by Id. DiscardEmailing clears the composition and
 * navigates to the timeline. Every property setter returns early when the value is unchanged, so
 * change notifications fire only on real changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Capture.Common.Controls;
using Capture.Common.Models;
using Capture.Mobile.Shared.ReadModels;
using Xamarin.Forms;
using Capture.Mobile.Common;
using Capture.Mobile.Shared;
using Xamarin.Forms.Internals;
using Capture.Mobile.Resx;
using System.Collections.ObjectModel;
using Capture.Mobile.Shared.Enums;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Capture.Mobile.Shared.WriteModels;

namespace Capture.Mobile.Views.SmsEmail
{
    public class EmailModel : CaptureBasePageModel
    {
        /// <summary>
        /// Holds the full, unfiltered group list copied from App.State during Init, while Groups
        /// holds only the entries shown in the picker.
        /// </summary>
        public List<GroupSummary> _groups;

        #region Fields

        bool loading;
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

        /// <summary>
        /// A value of -1 means no group is picked. GroupIndexChanged uses this value as an index
        /// into GroupNames, so it must be within that collection's range when the command runs.
        /// </summary>
        int selectedIndex;
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (selectedIndex == value)
                    return;
                selectedIndex = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// When any group passes the filter in Init, index 0 is a synthetic "All" group with
        /// Guid.Empty, followed by the real groups in their state order.
        /// </summary>
        List<GroupSummary> groups;
        public List<GroupSummary> Groups
        {
            get
            {
                return groups;
            }
            set
            {
                if (Equals(groups, value))
                    return;
                groups = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Built from Groups in the same order, so a picker index points at the same position in
        /// both lists. The lookup back to a group is done by name, though, so duplicate names
        /// resolve to the first match.
        /// </summary>
        ObservableCollection<string> groupNames;
        public ObservableCollection<string> GroupNames
        {
            get
            {
                return groupNames;
            }
            set
            {
                if (Equals(groupNames, value))
                    return;
                groupNames = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Stays null until the end of Init, so the picker cannot select a group before the model
        /// has loaded.
        /// </summary>
        ICommand groupIndexChanged;
        public ICommand GroupIndexChanged
        {
            get { return groupIndexChanged; }
            set
            {
                if (Equals(groupIndexChanged, value))
                    return;
                groupIndexChanged = value;
                OnPropertyChanged();
            }
        }

        ICommand tagMembers;
        public ICommand TagMembers
        {
            get { return tagMembers; }
            set
            {
                if (Equals(tagMembers, value))
                    return;
                tagMembers = value;
                OnPropertyChanged();
            }
        }

        ICommand tagEmployees;
        public ICommand TagEmployees
        {
            get { return tagEmployees; }
            set
            {
                if (Equals(tagEmployees, value))
                    return;
                tagEmployees = value;
                OnPropertyChanged();
            }
        }

        GroupSummary groupSelected;
        public GroupSummary GroupSelected
        {
            get { return groupSelected; }
            set
            {
                if (Equals(groupSelected, value))
                    return;
                groupSelected = value;
                OnPropertyChanged();
            }
        }

        public string WrapType = "";

        List<EmployeeSummary> teacherList = new List<EmployeeSummary>();
        public List<EmployeeSummary> TeacherList
        {
            get { return teacherList; }
            set
            {
                if (Equals(teacherList, value))
                    return;
                teacherList = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Starts out null and is created lazily on the first successful file pick.
        /// </summary>
        ObservableCollection<Attachment> attachments;
        public ObservableCollection<Attachment> Attachments
        {
            get
            {
                return attachments;
            }
            set
            {
                if (Equals(attachments, value))
                    return;
                attachments = value;
                OnPropertyChanged();
            }
        }

        List<WrappedSelection<MemberSummary>> wrappedItems;
        public List<WrappedSelection<MemberSummary>> WrappedItems
        {
            get
            {
                return wrappedItems;
            }
            set
            {
                if (Equals(wrappedItems, value))
                    return;
                wrappedItems = value;
                OnPropertyChanged();
            }
        }

        List<WrappedSelection<EmployeeSummary>> empwrappedItems;
        public List<WrappedSelection<EmployeeSummary>> EmpWrappedItems
        {
            get
            {
                return empwrappedItems;
            }
            set
            {
                if (Equals(empwrappedItems, value))
                    return;
                empwrappedItems = value;
                OnPropertyChanged();
            }
        }

        bool emailgrid = true;
        public bool emailGrid { get { return emailgrid; } set { if (emailgrid == value) return; emailgrid = value; OnPropertyChanged();
            }
        }

        /// <summary>
        /// Raised with true once base.Init has completed, just before Loading is cleared.
        /// </summary>
        public event EventHandler<bool> ModelReady;

        string subject;
        public string Subject
        {
            get
            {
                return subject;
            }
            set
            {
                if (string.Equals(subject, value))
                    return;
                subject = value;
                OnPropertyChanged();
            }
        }

        string body;
        public string Body
        {
            get
            {
                return body;
            }
            set
            {
                if (string.Equals(body, value))
                    return;
                body = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Recipient members. AddMember and DeleteMember change this list in place without raising
        /// a change notification; only replacing the whole list notifies.
        /// </summary>
        List<MemberSummary> studentsitem = new List<MemberSummary>();
        public List<MemberSummary> StudentItem
        {
            get
            {
                return studentsitem;
            }
            set
            {
                if (Equals(studentsitem, value))
                    return;
                studentsitem = value;
                OnPropertyChanged();
            }
        }

        string groupName;
        public string SelectedGroupName
        {
            get
            {
                return groupName;
            }
            set
            {
                if (string.Equals(groupName, value))
                    return;
                groupName = value;
                OnPropertyChanged();
            }
        }


        string studentname;
        public string SelectedStudentName
        {
            get
            {
                return studentname;
            }
            set
            {
                if (string.Equals(studentname, value))
                    return;
                studentname = value;
                OnPropertyChanged();
            }
        }

        string employeename;
        public string SelectedTeacherName
        {
            get
            {
                return employeename;
            }
            set
            {
                if (string.Equals(employeename, value))
                    return;
                employeename = value;
                OnPropertyChanged();
            }
        }

        ImageSource image;
        public ImageSource Image
        {
            get
            {
                return image;
            }
            set
            {
                if (Equals(image, value))
                    return;
                image = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// At construction most collections are still null, so the null-conditional Clear calls do
        /// nothing for them. StudentItem and TeacherList already start as empty lists. Setting
        /// SelectedIndex from its default of 0 to -1 raises a change notification.
        /// </summary>
        public EmailModel()
        {
            Groups?.Clear();
            WrappedItems?.Clear();
            StudentItem?.Clear();
            EmpWrappedItems?.Clear();
            TeacherList?.Clear();
            Subject = null;
            SelectedStudentName = null;
            SelectedTeacherName = null;
            Body = null;
            SelectedIndex = -1;
            if (GroupSelected != null)
            {
                GroupSelected = null;
            }
        }

        #endregion

        #region CaptureBasePageModel

        internal async override Task Init()
        {
            // Set for the duration of the load and cleared only after base.Init and ModelReady
            // have run.
            Loading = true;
            Image = ResourceImage.ObservationAddMember;
            // App.State is read only when a current Application exists.
            if ((App)Xamarin.Forms.Application.Current != null)
            {
                var state = App.State;
                if (state != null)
                {
                    // ToList takes a snapshot, so the filtering below does not touch the state's
                    // own collection.
                    _groups = state.GroupSummaries.ToList();
                    if (_groups != null)
                    {
                        // Drops inactive groups, groups with an empty Guid and groups without a
                        // name. For example, from {A active, B inactive, C active but unnamed},
                        // only A survives. Guid.Empty therefore stays free for the synthetic "All"
                        // entry.
                        var filteredgroups = _groups.Where(x => x.IsActive && x.Id != System.Guid.Empty && !string.IsNullOrEmpty(x.GroupName)).ToList();
                        // Groups is only created when null. If an instance whose Groups was
                        // cleared by DiscardEmailing runs Init again, the entries are appended to
                        // that existing list.
                        if (Groups == null)
                        {
                            Groups = new List<GroupSummary>();
                        }

                        // "All" is added only when at least one real group remains. For example,
                        // with 3 valid groups, Groups ends with 4 entries and GroupNames reads
                        // ["All", g1, g2, g3]; with none, both lists are empty.
                        if (filteredgroups.Any())
                        {
                            Groups.Add(new GroupSummary()
                            {
                                Id = Guid.Empty,
                                GroupType = GroupType.Standard,
                                GroupName = "All",
                            });
                        }
                        foreach (var group in filteredgroups)
                        {
                            Groups.Add(group);
                        }
                        // Rebuilt from scratch each time, so names left over from an earlier load
                        // are not carried into it.
                        GroupNames = new ObservableCollection<string>();
                        foreach (var group in Groups)
                        {
                            GroupNames.Add(group.GroupName);
                        }
                    }
                    else
                    {
                        // Leaves Groups empty and puts a single prompt text into GroupNames. That
                        // name matches no group, so picking it sets GroupSelected to null.
                        Groups = new List<GroupSummary>();
                        GroupNames = new ObservableCollection<string> { AppResources.PleaseSelectGroup };
                    }
                }
            }

            await base.Init();
            ModelReady?.Invoke(this, true);
            Loading = false;

            // Created after loading so that GroupNames and Groups are already filled. It turns the
            // picker index into a name and then finds the first group with that name, or null if
            // none matches.
            GroupIndexChanged = new Command(
                () =>
                {
                    GroupSelected = Groups.FirstOrDefault(x => x.GroupName == GroupNames[SelectedIndex]);
                });
        }

        #endregion

        #region Methods

        /// <summary>
        /// The method is async void, so callers cannot await it. A cancelled pick returns null and
        /// adds nothing. Any exception is caught, and its message is only kept in a local variable,
        /// so failures do not reach the caller.
        /// </summary>
        public async void ExecuteOnAttachment()
        {
            try
            {
                // This placeholder instance is replaced straight away by the result of the picker.
                Plugin.FilePicker.Abstractions.FileData mfile = new Plugin.FilePicker.Abstractions.FileData();
                mfile = await CrossFilePicker.Current.PickFile();
                if (mfile != null)
                {
                    // The whole file content is kept in memory, inside the Attachment's Value.
                    byte[] imagedata = mfile.DataArray;
                    var attachments = new Attachment
                    {
                        FileName = mfile.FileName,
                        Value = imagedata
                    };
                    if (Attachments == null)
                    {
                        Attachments = new ObservableCollection<Attachment>();
                    }
                    Attachments.Add(attachments);
                }
            }
            catch (Exception ex)
            {
                var msg = ex.Message;
            }
        }

        /// <summary>
        /// Removes the given instance using the collection's equality. An item that is not in the
        /// collection leaves it unchanged, and any exception is ignored.
        /// </summary>
        public void ExecuteOnDeleteAttachment(Attachment objattach)
        {
            try
            {
                if (Attachments != null && Attachments.Count > 0)
                {
                    Attachments.Remove(objattach);
                }
            }
            catch
            { }
        }
        /// <summary>
        /// Deduplicates by Id rather than by reference. For example, two different MemberSummary
        /// objects with the same Id produce only one entry.
        /// </summary>
        public void AddMember(MemberSummary member)
        {
            if (StudentItem == null || StudentItem.All(m => m.Id != member.Id))
            {
                if (StudentItem == null)
                {
                    StudentItem = new List<MemberSummary>();
                }
                if (!StudentItem.Contains(member))
                {
                    StudentItem.Add(member);
                }
            }
        }

        /// <summary>
        /// Removes only the first entry with the given Id. StudentItem must not be null here,
        /// because there is no null check.
        /// </summary>
        public void DeleteMember(Guid memberId)
        {
            if (StudentItem.Any(x => x.Id == memberId))
            {
                StudentItem.Remove(StudentItem.FirstOrDefault(x => x.Id == memberId));
            }
        }

        /// <summary>
        /// Same rules as AddMember, applied to employees: a second employee with an Id already in
        /// TeacherList is ignored.
        /// </summary>
        public void AddEmployee(EmployeeSummary employee)
        {
            if (TeacherList == null || TeacherList.All(m => m.Id != employee.Id))
            {
                if (TeacherList == null)
                {
                    TeacherList = new List<EmployeeSummary>();
                }
                if (!TeacherList.Contains(employee))
                {
                    TeacherList.Add(employee);
                }
            }
        }

        /// <summary>
        /// Removes the first employee with the given Id. TeacherList must not be null here.
        /// </summary>
        public void DeleteEmployee(Guid employeeId)
        {
            if (TeacherList.Any(x => x.Id == employeeId))
            {
                TeacherList.Remove(TeacherList.FirstOrDefault(x => x.Id == employeeId));
            }
        }

        /// <summary>
        /// Clears the composition state and only then navigates to the timeline. Attachments, Image
        /// and Loading are not reset here.
        /// </summary>
        internal async Task DiscardEmailing()
        {
            SelectedGroupName = null;
            SelectedIndex = -1;
            Subject = null;
            SelectedStudentName = null;
            SelectedTeacherName = null;
            Body = null;
            // Groups is emptied but kept as the same list object, whereas GroupNames is set to
            // null.
            Groups?.Clear();
            WrappedItems?.Clear();
            StudentItem?.Clear();
            EmpWrappedItems?.Clear();
            TeacherList?.Clear();
            if (GroupSelected != null)
            {
                GroupSelected = null;
            }
            if(GroupNames != null)
            {
                GroupNames = null;
            }
            // Runs last, after all state has been cleared.
            await SafeNavigate<TimelineViewModel>();
        }

        #endregion
    }
}
