/*
 * Page model that shows the logged-in employee's key members and lets the user browse other
 * members by group. Init reads shared app state. It picks the key members out of the member
 * summaries using the employee's key member ids, fills the group name list, and copies the
 * members-by-group map with key members removed from every group. It then wires the commands. When
 * the picker's index-change command runs, it maps the selected index to a group by name and shows
 * that group's remaining members, or an alert if none remain. Any exception during setup is
 * swallowed, and base.Init runs afterwards in every case.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Capture.Mobile.Common;
using Capture.Mobile.Shared.ReadModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamvvm;

namespace Capture.Mobile.Views
{
    public class MyKeyChildrenModel : CaptureBasePageModel
    {
        #region Properties
        private ObservableCollection<MemberSummary> keyMembers;
        /// <summary>
        /// Each setter raises OnPropertyChanged only when the value differs; collections compare by
        /// reference, so assigning a new collection always notifies, even with identical items.
        /// </summary>
        public ObservableCollection<MemberSummary> KeyMembers { get { return keyMembers; } set { if (Equals(keyMembers, value)) { return; } keyMembers = value; OnPropertyChanged(nameof(KeyMembers)); } }
        private ObservableCollection<MemberSummary> members;
        public ObservableCollection<MemberSummary> Members { get { return members; } set { if (Equals(members, value)) { return; } members = value; OnPropertyChanged(nameof(Members)); } }
        private string searchKey;
        public string SearchKey { get { return searchKey; } set { if (string.Equals(searchKey, value)) { return; } searchKey = value; OnPropertyChanged(nameof(SearchKey)); } }
        private bool isNoKeyMembers;
        public bool IsNoKeyMembers { get { return isNoKeyMembers; } set { if (isNoKeyMembers == value) { return; } isNoKeyMembers = value; OnPropertyChanged(nameof(IsNoKeyMembers)); } }
        /// <summary>
        /// Keyed by group id; after Init each list holds only members who are not key members.
        /// </summary>
        private Dictionary<Guid, List<MemberSummary>> membersByGroup;
        private Dictionary<Guid, List<MemberSummary>> MembersByGroup { get { return membersByGroup; } set { if (Equals(membersByGroup, value)) { return; } membersByGroup = value; OnPropertyChanged(nameof(MembersByGroup)); } }
        /// <summary>
        /// Stays null when app state has no groups; the index-change command then never reads it,
        /// because GroupNames is empty and the guard returns early.
        /// </summary>
        private List<GroupSummary> groups;
        private List<GroupSummary> Groups { get { return groups; } set { if (Equals(groups, value)) { return; } groups = value; OnPropertyChanged(nameof(Groups)); } }
        private ObservableCollection<string> groupNames;
        public ObservableCollection<string> GroupNames { get { return groupNames; } private set { if (Equals(groupNames, value)) { return; } groupNames = value; OnPropertyChanged(nameof(GroupNames)); } }
        private string selectedGroupName;
        public string SelectedGroupName { get { return selectedGroupName; } private set { if (string.Equals(selectedGroupName, value)) { return; } selectedGroupName = value; OnPropertyChanged(nameof(SelectedGroupName)); } }
        /// <summary>
        /// Bound from the view; -1 means nothing is selected.
        /// </summary>
        private int selectedGroupIndex;
        public int SelectedGroupIndex { get { return selectedGroupIndex; } set { if (selectedGroupIndex == value) { return; } selectedGroupIndex = value; OnPropertyChanged(nameof(SelectedGroupIndex)); } }
        private GroupSummary selectedGroup;
        public GroupSummary SelectedGroup { get { return selectedGroup; } private set { if (Equals(selectedGroup, value)) { return; } selectedGroup = value; OnPropertyChanged(nameof(SelectedGroup)); } }
        /// <summary>
        /// Setting SelectedGroupIndex does not run this command; the new index only takes effect
        /// when the command is executed.
        /// </summary>
        private ICommand selectedGroupIndexChanged;
        public ICommand SelectedGroupIndexChanged { get { return selectedGroupIndexChanged; } set { if (Equals(selectedGroupIndexChanged, value)) { return; } selectedGroupIndexChanged = value; OnPropertyChanged(nameof(SelectedGroupIndexChanged)); } }
         #endregion

         #region Commands
        private ICommand infoCommand;
        public ICommand InfoCommand { get { return infoCommand; } set { if (Equals(infoCommand, value)) { return; } infoCommand = value; OnPropertyChanged(nameof(InfoCommand)); } }
        private ICommand reportsCommand;
        public ICommand ReportsCommand { get { return reportsCommand; } set { if (Equals(reportsCommand, value)) { return; } reportsCommand = value; OnPropertyChanged(nameof(ReportsCommand)); } }
        #endregion

        internal override async Task Init()
        {
            try
            {
                // If there is no logged-in user or no matching employee, the lines below throw
                // into the empty catch, and the page model is left without collections or
                // commands.
                Guid id = CaptureSettings.Instance.LoggedInUser.Id;
                EmployeeSummary currentEmmployee = App.State.Employees.GetItem(id);
                var members = App.State.MemberSummaries.Where(x => currentEmmployee.KeyMemberIds.Contains(x.Id))?.ToList();
                GroupNames = new ObservableCollection<string>();
                KeyMembers = new ObservableCollection<MemberSummary>(members);
                // True when no summary matched, for example when the employee's KeyMemberIds is
                // empty.
                IsNoKeyMembers = members.Count == 0;
                // Parameters that are not a MemberSummary are ignored, so nothing is pushed.
                InfoCommand = new Command(async (param) => {
                    if (param is MemberSummary member)
                        await this.PushPageAsync(this.GetPageFromCache<MemberInfoModel>(new MemberInfoModel(member)));
                });
                ReportsCommand = new Command(async (param) =>
                {
                    // The command parameter is unused; the reports page is opened in key-member
                    // mode.
                    await this.PushPageAsync(this.GetPageFromCache<MemberReportsPageModel>(new MemberReportsPageModel("", forKeyMember: true)));

                });
                if (App.State.GroupSummaries != null && App.State.GroupSummaries.Count > 0)
                {
                    // GroupNames is filled in the same order as Groups, but the selection is later
                    // resolved by name rather than by position.
                    Groups = App.State.GroupSummaries?.ToList();
                    GroupNames.Clear();
                    foreach (var g in this.Groups)
                    {
                        GroupNames.Add(g.GroupName);
                    }

                }

                if (App.State.MembersByGroup != null && App.State.MembersByGroup.Count > 0)
                {
                    // Copies the entries into a new dictionary, so replacing each group's list
                    // below leaves App.State.MembersByGroup unchanged.
                    MembersByGroup = App.State.MembersByGroup.ToDictionary(c => c.Key, c => c.Value);
                    var keyMemberIds = KeyMembers.Select(x => x.Id).ToList();
                    var groupkeys = MembersByGroup.Keys?.ToList();
                    if(groupkeys != null && groupkeys.Count > 0)
                    {
                        foreach(var k in groupkeys)
                        {
                            if(MembersByGroup[k] != null)
                            {
                                // Replaces the list rather than editing it, for example members A,
                                // B, C with B a key member become A, C; null lists are left as
                                // they are.
                                MembersByGroup[k] = MembersByGroup[k].Where(x => !keyMemberIds.Contains(x.Id)).ToList();
                            }

                        }
                    }
                }
                #region Setup
                SelectedGroupIndexChanged = new Command(async () =>
                {

                    // Clears the selection on -1 or an out-of-range index, for example index 0
                    // when no groups were loaded, since 0 <= 0.
                    if (SelectedGroupIndex == -1 || GroupNames.Count <= SelectedGroupIndex)
                    {
                        Members = new ObservableCollection<MemberSummary>();
                        SelectedGroupName = null;
                        SelectedGroup = null;
                        return;
                    }
                    SelectedGroupName = GroupNames[SelectedGroupIndex];
                    // Resolved by name, so if two groups share a name, the first one in Groups is
                    // chosen.
                    SelectedGroup = Groups.FirstOrDefault(x => x.GroupName == SelectedGroupName);
                    var groupId = SelectedGroup.Id;

                    // A group missing from the map, or one whose only members were key members,
                    // falls through to the alert.
                    if (MembersByGroup != null && MembersByGroup.Keys.Contains(groupId) && MembersByGroup[groupId].Count > 0)
                     {
                         Members = new ObservableCollection<MemberSummary>(MembersByGroup[groupId].ToList());
                     }
                     else
                     {
                         // Members is cleared before the alert is awaited, so the list is already
                         // empty while the alert shows.
                         Members = new ObservableCollection<MemberSummary>();
                         await this.DisplayAlert(Resx.AppResources.Attention, Resx.AppResources.NoMembers, Resx.AppResources.OkButton);
                     }
                 });
                #endregion
            }
            catch (Exception)
            { }

            // Runs even when setup threw, because the catch above discards the exception.
            await base.Init();

        }

        /// <summary>
        /// Predicate that matches a group whose name equals SelectedGroupName exactly, using
        /// case-sensitive ordinal comparison.
        /// </summary>
        private bool GroupSearch(GroupSummary x)
        {
            return x.GroupName == SelectedGroupName;
        }

    }
}
