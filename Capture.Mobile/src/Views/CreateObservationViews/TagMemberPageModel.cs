/*
 * Drives the screen for tagging members on one post. The constructor stores the post id and the
 * post store and creates empty collections. Init converts the stored post, splits the app's
 * enabled, non-deleted member summaries into the logged-in user's key people and everyone else,
 * copies groups and per-group members, and marks the post's current members as selected. Init then
 * builds the commands, which keep DctSelectedMembers, KeyPeople flags and CurrentPost.Members in
 * step and send MemberAdded or MemberRemoved to the store. Init must finish before the commands
 * exist, and it raises ModelReady once they do.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Plugin.Connectivity;
using Capture.Mobile.State.Posts.Events;
using Capture.Mobile.Common;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.State.Posts;
using Capture.Mobile.ViewModels.Extensions;
using Capture.Mobile.ViewModels;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Views.CreateObservationViews;
using WELVOTO.Mobile.Core.State;
using Xamvvm;

namespace Capture.Mobile.Views.CreateObservationViews
{
    public class TagMemberPageModel : CaptureBasePageModel
    {
        /// <summary>
        /// Set only when App.State.GroupSummaries has entries; otherwise it stays null and Init
        /// shows an alert.
        /// </summary>
        List<GroupSummary> _groups;
        public List<GroupSummary> Groups
        {
            get { return _groups; }
            set
            {
                if (Equals(_groups, value)) return;
                _groups = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Members whose KeyPeopleIds contain the logged-in user's id, each wrapped with a Selected
        /// flag that starts true when the stored post already has that member.
        /// </summary>
        ObservableCollection<SelectableMemberSummary> _keyPeople;
        public ObservableCollection<SelectableMemberSummary> KeyPeople
        {
            get { return _keyPeople; }
            set 
            {
                if (Equals(_keyPeople, value)) return;
                _keyPeople = value;
                OnPropertyChanged();
            }
        }

        private ViewModels.Post _currentPost;
        public ViewModels.Post CurrentPost
        {
            get { return _currentPost; }
            set
            {
                if (Equals(_currentPost, value)) return;
                _currentPost = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Enabled, non-deleted members who are not key people of the logged-in user, so they never
        /// overlap KeyPeople.
        /// </summary>
        ObservableCollection<MemberSummary> _memberList;
        public ObservableCollection<MemberSummary> MemberList
        {
            get { return _memberList; }
            set
            {
                if (Equals(_memberList, value)) return;
                _memberList = value;
                OnPropertyChanged();
            }
        }

        ICommand _onMemberAdded;
        public ICommand OnMemberAdded
        {
            get { return _onMemberAdded; }
            set
            {
                if (Equals(_onMemberAdded, value)) return;
                _onMemberAdded = value;
                OnPropertyChanged();
            }
        }

        ICommand _onMemberRemoved;
        public ICommand OnMemberRemoved
        {
            get { return _onMemberRemoved; }
            set
            {
                if (Equals(_onMemberRemoved, value)) return;
                _onMemberRemoved = value;
                OnPropertyChanged();
            }
        }

        ICommand _lozenzeRemoved;
        public ICommand LozenzeRemoved
        {
            get { return _lozenzeRemoved; }
            set
            {
                if (Equals(_lozenzeRemoved, value)) return;
                _lozenzeRemoved = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Nothing in this class assigns UpdateLozenzes or UpdateMemberSelections, so each
        /// ?.Execute call on them does nothing until another party sets them.
        /// </summary>
        ICommand _updateLozenzes;
        public ICommand UpdateLozenzes
        {
            get { return _updateLozenzes; }
            set
            {
                if (Equals(_updateLozenzes, value)) return;
                _updateLozenzes = value;
                OnPropertyChanged();
            }
        }
        ICommand _updateMemberSelections;
        public ICommand UpdateMemberSelections
        {
            get { return _updateMemberSelections; }
            set
            {
                if (Equals(_updateMemberSelections, value)) return;
                _updateMemberSelections = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Maps each selected member id to its full name. Init fills it from the post,
        /// OnMemberAdded adds to it, and both remove commands take entries out.
        /// </summary>
        Dictionary<Guid, string> _dctSelectedMembers;
        public Dictionary<Guid, string> DctSelectedMembers
        {
            get { return _dctSelectedMembers; }
            set
            {
                if (Equals(_dctSelectedMembers, value)) return;
                _dctSelectedMembers = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Filled in Init from the post's members without duplicates; LozenzeRemoved removes ids
        /// from it.
        /// </summary>
        List<Guid> _selectedMembers;
        public List<Guid> SelectedMembers
        {
            get { return _selectedMembers; }
            set
            {
                if (Equals(_selectedMembers, value)) return;
                _selectedMembers = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A copy of App.State.MembersByGroup with key people filtered out of each group's list.
        /// ToDictionary builds a new dictionary, so replacing a value here leaves the app state's
        /// dictionary unchanged.
        /// </summary>
        Dictionary<Guid, List<MemberSummary>> _membersByGroup;
        public Dictionary<Guid, List<MemberSummary>> MembersByGroup
        {
            get { return _membersByGroup; }
            set
            {
                if (Equals(_membersByGroup, value)) return;
                _membersByGroup = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Each key person row counts as 60, so five people give 300 here.
        /// </summary>
        int _keyPeopleListHeight;
        public int KeyPeopleListHeight
        {
            get { return _keyPeopleListHeight; }
            set 
            {
                if (_keyPeopleListHeight == value)
                    return;
                _keyPeopleListHeight = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Capped at 180, three rows. Five people give 180, and two people give 120, the same as
        /// the list height.
        /// </summary>
        int _keyPeopleScrollHeight;
        public int KeyPeopleScrollHeight
        {
            get { return _keyPeopleScrollHeight; }
            set 
            {
                if (_keyPeopleScrollHeight == value)
                    return;
                _keyPeopleScrollHeight = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Init sets this to true only when member summaries exist but none are key people, and
        /// nothing resets it.
        /// </summary>
        bool _noKeyChildren;
        Guid _postId;
        readonly PostDetailStore _postsStore;

        public bool NoKeyChildren
        {
            get { return _noKeyChildren; }
            set 
            {
                if (_noKeyChildren == value)
                    return;
                _noKeyChildren = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Raised with true at the end of Init, after every command is built and before base.Init
        /// runs.
        /// </summary>
        public event EventHandler<bool> ModelReady;

        /// <summary>
        /// Assigned only for users holding the Admin role; for everyone else it stays null.
        /// </summary>
        ICommand _onGroupChanged;
        public ICommand OnGroupChanged
        {
            get { return _onGroupChanged; }
            set
            {
                if (Equals(_onGroupChanged, value)) return;
                _onGroupChanged = value;
                OnPropertyChanged();
            }
        }

        public TagMemberPageModel(List<GroupSummary> groups, Guid postId)
        {
            _postId = postId;
            _postsStore = App.State.Posts;
            MemberList = new ObservableCollection<MemberSummary>();
            DctSelectedMembers = new Dictionary<Guid, string>();
            MembersByGroup = new Dictionary<Guid, List<MemberSummary>>();
            SelectedMembers = new List<Guid>();
            KeyPeople = new ObservableCollection<SelectableMemberSummary>();
        }

        internal override async Task Init()
        {
            // The store's read model serves twice: it is converted into CurrentPost, and its
            // Members dictionary decides which key people start selected.
            var postLookup = _postsStore.GetItem(_postId);
            CurrentPost = await postLookup.PostDetailReadModelToPostViewModel();
            // When there are no member summaries, this whole block is skipped, so the lists stay
            // as the empty ones from the constructor and no selections are seeded.
            if (App.State != null && App.State.MemberSummaries != null && App.State.MemberSummaries.Count > 0)
            {
                KeyPeople = new ObservableCollection<SelectableMemberSummary>(App.State.MemberSummaries.Where(x => x != null && x.IsEnabled && !x.IsDeleted && x.KeyPeopleIds.Contains(CaptureSettings.Instance.LoggedInUser.Id)).Select(member => new SelectableMemberSummary(member, (postLookup?.Members != null && postLookup.Members.ContainsKey(member.Id)) ? true : false)).OrderBy(y => y.FullName));
                if(KeyPeople != null && KeyPeople.Count > 0)
                {
                    KeyPeopleListHeight = KeyPeople.Count > 0 ? (KeyPeople.Count * 60) : 0;
                    // Example: with four key people, the list height is 240 and the scroll height
                    // is capped at 180.
                    KeyPeopleScrollHeight = KeyPeople.Count > 3 ? 180 : KeyPeople.Count * 60;
                }
                else
                {
                    NoKeyChildren = true;
                }

                MemberList = new ObservableCollection<MemberSummary>(App.State.MemberSummaries.Where(m => m != null && m.IsEnabled && !m.IsDeleted && !m.KeyPeopleIds.Contains(CaptureSettings.Instance.LoggedInUser.Id)).OrderBy(x => x.FullName)); 

                if (App.State.GroupSummaries != null && App.State.GroupSummaries.Count > 0)
                    Groups = new List<GroupSummary>(App.State.GroupSummaries);
                else if (App.State.GroupSummaries == null || App.State.GroupSummaries.Count == 0)
                {
                    // Awaiting the alert pauses Init until it is dismissed, so the commands and
                    // ModelReady come only afterwards. The cast assumes the current page is a
                    // TagMember.
                    await ((TagMember)this.GetCurrentPage()).DisplayAlert(Resx.AppResources.NoGroups, Resx.AppResources.NoGroupsBody, Resx.AppResources.OkButton);
                }

                if(App.State.MembersByGroup != null && App.State.MembersByGroup.Count > 0)
                {
                    MembersByGroup = App.State.MembersByGroup.ToDictionary(c=> c.Key, c=> c.Value);

                    // Ids of the key people just built, used to filter them out of every group.
                    var keyyMemberIds = KeyPeople.Select(x => x.Id).ToList();

                    var keys = MembersByGroup.Keys?.ToList(); 

                    if (keys != null && keys.Count > 0)
                    {
                        foreach (var key in keys)
                        {
                            //Remove members who are key children from the MembersByGroup list
                            if (MembersByGroup[key] != null)
                            {
                                // Null group lists are left as they are; each other list is
                                // replaced by a new filtered list.
                                MembersByGroup[key] = MembersByGroup[key].Where(x => !keyyMemberIds.Contains(x.Id)).ToList();
                            }
                        }
                    }
                }

                // Seeds both selection stores from the post. For a repeated id, SelectedMembers
                // stays unique and the dictionary keeps the last full name seen.
                if (CurrentPost.Members != null)
                {
                    foreach (var member in CurrentPost.Members)
                    {
                        if (!SelectedMembers.Contains(member.Id))
                        {
                            SelectedMembers.Add(member.Id);
                        }
                        if (!DctSelectedMembers.ContainsKey(member.Id))
                        {
                            DctSelectedMembers.Add(member.Id, member.FullName);
                        }
                        else
                        {
                            DctSelectedMembers[member.Id] = member.FullName;
                        }
                    }
                }
            }

            // The parameter must be a MemberSummary. The dictionary entry is added only if absent,
            // the two view commands refresh, the member is appended to CurrentPost.Members
            // (creating the list when null), and the store receives MemberAdded.
            OnMemberAdded = new Command(async param =>
            {
                var member = (MemberSummary)param;
                if (!DctSelectedMembers.ContainsKey(member.Id))
                {
                    DctSelectedMembers.Add(member.Id, member.FullName);
                }

                UpdateLozenzes?.Execute(null);
                UpdateMemberSelections?.Execute(null);

                if (CurrentPost.Members == null)
                    CurrentPost.Members = new List<MemberSummary>();

                CurrentPost.Members.Add(member);

                // Task.Run moves the store dispatch onto a pool thread. Because it is awaited, the
                // event string is passed to Utils only after the dispatch finishes.
                await Task.Run(() => {_postsStore.Dispatch<PostDetailStore>(new MemberAdded(_postId, member)); });

                Utils.SendDataToAmplitude("TagStudentPage_AddMember_Click");

            });

            // The parameter must be a MemberSummary. A matching key person is unselected only when
            // the id was in the dictionary.
            OnMemberRemoved = new Command(async param =>
            {
                var member = (MemberSummary)param;

                if (DctSelectedMembers.ContainsKey(member.Id))
                {
                    DctSelectedMembers.Remove(member.Id);

                    if (KeyPeople.Any(k => k.Id == member.Id))
                    {
                        var key = KeyPeople.FirstOrDefault(x => x.Id == member.Id);
                        if (key != null)
                        {
                            key.Selected = false;
                        }
                    }
                }

                UpdateLozenzes?.Execute(null);
                UpdateMemberSelections?.Execute(null);

                if (CurrentPost.Members != null && CurrentPost.Members.Any(x => x.Id == member.Id))
                {
                    // Rebuilds the post's list without this member; any null entries are dropped
                    // at the same time.
                    CurrentPost.Members = CurrentPost.Members.Where(x => x != null && x.Id != member.Id).ToList();
                }
                // This line is skipped when Members is null, and when the member was already
                // filtered out above, FirstOrDefault yields null and Remove(null) returns false,
                // leaving the list unchanged.
                CurrentPost.Members?.Remove(CurrentPost.Members.FirstOrDefault(x => x.Id == member.Id));

                // MemberRemoved is dispatched even when the post did not contain the member.
                await Task.Run(() => {_postsStore.Dispatch<PostDetailStore>(new MemberRemoved(_postId, member.Id)); });

                Utils.SendDataToAmplitude("TagStudentPage_RemoveMember_Click");

            });

            // The parameter must be a Guid. The dictionary entry, the key person flag and
            // SelectedMembers are always cleared, and only UpdateMemberSelections refreshes here.
            LozenzeRemoved = new Command(async param =>
            {
                var memberId = (Guid)param;

                if (DctSelectedMembers.ContainsKey(memberId))
                {
                    DctSelectedMembers.Remove(memberId);
                }

                if (KeyPeople.Any(k => k.Id == memberId))
                {
                    var key = KeyPeople.FirstOrDefault(x => x.Id == memberId);
                    if (key != null)
                    {
                        key.Selected = false;
                    }
                }
                SelectedMembers.Remove(memberId);
                UpdateMemberSelections?.Execute(null);

                // The store dispatch and the event string happen only when the post actually
                // contained the member.
                if (CurrentPost.Members != null && CurrentPost.Members.Any(x => x != null && x.Id == memberId))
                {
                    CurrentPost.Members = CurrentPost.Members.Where(x => x != null && x.Id != memberId).ToList();
                    CurrentPost.Members.Remove(CurrentPost.Members.FirstOrDefault(x => x.Id == memberId));

                    await Task.Run(() => { _postsStore.Dispatch<PostDetailStore>(new MemberRemoved(_postId, memberId)); });

                    Utils.SendDataToAmplitude("TagStudentPage_RemoveMember_Click");
                }
            });

            if (CaptureSettings.Instance.Roles != null && CaptureSettings.Instance.Roles.Contains(OrganisationRole.Admin))
            {
                OnGroupChanged = new Command(async param =>
                {
                    // When offline, choosing a group does nothing.
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        var group = (GroupSummary)param;

                        // Only a group with a real id and no members triggers a reload of org data
                        // followed by the prompt.
                        if (group != null && group.Id != Guid.Empty && (group.Members == null || group.Members.Count == 0))
                        {
                            //the group has no members try loading the org from server
                            await DataUtils.LoadOrgData();

                            // With accept and cancel buttons, DisplayAlert returns true for Yes;
                            // choosing No returns without navigating.
                            if (!await ((TagMember)this.GetCurrentPage()).DisplayAlert(Resx.AppResources.NoMembers,Resx.AppResources.NoMembersBody,  Resx.AppResources.YesButton, Resx.AppResources.NoButton))
                                return;

                            // Navigates to ReportsPageModel, passing "#children" and false.
                            await SafeNavigate(new ReportsPageModel("#children", false));
                        }
                    }
                });
            }

            ModelReady?.Invoke(this, true);
            await base.Init();
        }

    }
}
