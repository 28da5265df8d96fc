/*
 * Lets the user tag either members or employees as recipients of one message. The constructor
 * picks the mode from the recipient-type string, takes the employee and message stores from
 * App.State and loads the message by id. Init, which must run after construction, fills the list
 * for the chosen mode and builds the add and remove commands. Each command first updates the local
 * selection collection, then dispatches an added or removed event to the message store on a worker
 * thread. Until Init builds them, and whenever Message is null, the commands stay null.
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
using Capture.Mobile.State.Employees;
using Capture.Mobile.State.Messages;
using WELVOTO.Mobile.Core.State;
using Xamarin.Forms;
using Xamvvm;

namespace Capture.Mobile.Views
{
    public class TagRecipientPageModel : CaptureBasePageModel
    {
        /// <summary>
        /// The mode is chosen by comparing the name of a value of this enum with the recipientType
        /// string: only the exact text "Employee" selects employee mode, and any other string, null
        /// included, selects member mode.
        /// </summary>
        public enum RecipientType { Member, Employee }

        private readonly EmployeeStore _employeeStore;
        private readonly MessageDetailStore _messageStore;
        private readonly Guid _messageId;
        /// <summary>
        /// Kept as the raw string so that the constructor and Init make the same ToString
        /// comparison.
        /// </summary>
        private readonly string _recipientType;

        private ICommand employeeSelected;
        private List<EmployeeSummary> employees;
        private ObservableCollection<Guid> selectedEmployees;
        private ObservableCollection<Guid> selectedMembers;
        private ICommand onMemberAdded;
        private ICommand onMemberRemoved;
        private ICommand onEmployeeAdded;
        private ICommand onEmployeeRemoved;
        private ObservableCollection<MemberSummary> memberList;
        private ObservableCollection<EmployeeSummary> employeeList;
        private bool showMembers;
        private bool showEmployees;
        private bool showNoGroupsMessage;
        private List<GroupSummary> groups;
        private Dictionary<Guid, List<MemberSummary>> membersByGroup;
        private MessageDetail message;

        public ICommand EmployeeSelected
        {
            get => employeeSelected;
            // Each setter here raises a change only when object.Equals reports a difference. For
            // the list, collection and dictionary properties that is a reference check, so a
            // binding refreshes when a new instance is assigned, not when the existing one is
            // changed in place.
            set
            {
                if (object.Equals(employeeSelected, value)) return;
                employeeSelected = value;
                OnPropertyChanged(nameof(EmployeeSelected));
            }
        }

        public List<EmployeeSummary> Employees
        {
            get => employees;
            set
            {
                if (object.Equals(employees, value)) return;
                employees = value;
                OnPropertyChanged(nameof(Employees));
            }
        }

        public ObservableCollection<Guid> SelectedEmployees
        {
            get => selectedEmployees;
            set
            {
                if (object.Equals(selectedEmployees, value)) return;
                selectedEmployees = value;
                OnPropertyChanged(nameof(SelectedEmployees));
            }
        }

        public ObservableCollection<Guid> SelectedMembers
        {
            get => selectedMembers;
            set
            {
                if (object.Equals(selectedMembers, value)) return;
                selectedMembers = value;
                OnPropertyChanged(nameof(SelectedMembers));
            }
        }

        public ICommand OnMemberAdded
        {
            get => onMemberAdded;
            set
            {
                if (object.Equals(onMemberAdded, value)) return;
                onMemberAdded = value;
                OnPropertyChanged(nameof(OnMemberAdded));
            }
        }

        public ICommand OnMemberRemoved
        {
            get => onMemberRemoved;
            set
            {
                if (object.Equals(onMemberRemoved, value)) return;
                onMemberRemoved = value;
                OnPropertyChanged(nameof(OnMemberRemoved));
            }
        }

        public ICommand OnEmployeeAdded
        {
            get => onEmployeeAdded;
            set
            {
                if (object.Equals(onEmployeeAdded, value)) return;
                onEmployeeAdded = value;
                OnPropertyChanged(nameof(OnEmployeeAdded));
            }
        }

        public ICommand OnEmployeeRemoved
        {
            get => onEmployeeRemoved;
            set
            {
                if (object.Equals(onEmployeeRemoved, value)) return;
                onEmployeeRemoved = value;
                OnPropertyChanged(nameof(OnEmployeeRemoved));
            }
        }

        public ObservableCollection<MemberSummary> MemberList
        {
            get => memberList;
            set
            {
                if (object.Equals(memberList, value)) return;
                memberList = value;
                OnPropertyChanged(nameof(MemberList));
            }
        }

        public ObservableCollection<EmployeeSummary> EmployeeList
        {
            get => employeeList;
            set
            {
                if (object.Equals(employeeList, value)) return;
                employeeList = value;
                OnPropertyChanged(nameof(EmployeeList));
            }
        }

        public bool ShowMembers
        {
            get => showMembers;
            set
            {
                if (showMembers == value) return;
                showMembers = value;
                OnPropertyChanged(nameof(ShowMembers));
            }
        }

        public bool ShowEmployees
        {
            get => showEmployees;
            set
            {
                if (showEmployees == value) return;
                showEmployees = value;
                OnPropertyChanged(nameof(ShowEmployees));
            }
        }

        public bool ShowNoGroupsMessage
        {
            get => showNoGroupsMessage;
            set
            {
                if (showNoGroupsMessage == value) return;
                showNoGroupsMessage = value;
                OnPropertyChanged(nameof(ShowNoGroupsMessage));
            }
        }

        public List<GroupSummary> Groups
        {
            get => groups;
            set
            {
                if (object.Equals(groups, value)) return;
                groups = value;
                OnPropertyChanged(nameof(Groups));
            }
        }

        public Dictionary<Guid, List<MemberSummary>> MembersByGroup
        {
            get => membersByGroup;
            set
            {
                if (object.Equals(membersByGroup, value)) return;
                membersByGroup = value;
                OnPropertyChanged(nameof(MembersByGroup));
            }
        }

        public MessageDetail Message
        {
            get => message;
            set
            {
                if (object.Equals(message, value)) return;
                message = value;
                OnPropertyChanged(nameof(Message));
            }
        }

        public TagRecipientPageModel(Guid messageId, string recipientType) 
        {
            this._messageId = messageId;
            // Every collection gets an empty instance here, so bindings never see null before Init
            // replaces them.
            SelectedMembers = new ObservableCollection<Guid>();
            SelectedEmployees = new ObservableCollection<Guid>();
            MemberList = new ObservableCollection<MemberSummary>();
            EmployeeList = new ObservableCollection<EmployeeSummary>();
            MembersByGroup = new Dictionary<Guid, List<MemberSummary>>();

            _recipientType = recipientType;
            // The two flags start as opposites. Init can later set ShowMembers to false without
            // setting ShowEmployees, which happens when there are no groups.
            ShowEmployees = _recipientType == RecipientType.Employee.ToString();
            ShowMembers = !ShowEmployees;

            var appState = App.State;
            _employeeStore = appState.Employees;
            _messageStore = appState.Messages;
            // ToDictionary builds a new dictionary from the key/value pairs, so adding or removing
            // keys here leaves App.State's collection as it is. The member lists inside are still
            // the same list instances.
            MembersByGroup = appState.MembersByGroup.ToDictionary(c => c.Key, c => c.Value);

            // If Message is null, Init skips all setup: the lists stay empty and no commands are
            // created.
            Message = _messageStore.GetItem(_messageId);
        }

        /// <summary>
        /// Runs the dispatch on a thread-pool thread and completes when the dispatch returns. The
        /// calling command has already added the id to SelectedEmployees, so the local selection
        /// changes before the store does.
        /// </summary>
        public async Task AddEmployee(Guid employeeId)
        {
            await Task.Run(() =>
            {
                _messageStore.Dispatch(new Capture.Mobile.State.Messages.Events.EmployeeAdded(_messageId, employeeId));
            });
        }

        /// <summary>
        /// The counterpart of AddEmployee. The caller removes the id from SelectedEmployees before
        /// this dispatch runs.
        /// </summary>
        public async Task RemoveEmployee(Guid employeeId)
        {
            await Task.Run(() =>
            {
                _messageStore.Dispatch(new Capture.Mobile.State.Messages.Events.EmployeeRemoved(_messageId, employeeId));
            });
        }

        /// <summary>
        /// Same pattern for members: the dispatch runs through Task.Run after the caller has
        /// updated SelectedMembers.
        /// </summary>
        public async Task AddMember(Guid memberId)
        {
            await Task.Run(() =>
            {
                _messageStore.Dispatch(new Capture.Mobile.State.Messages.Events.MemberAdded(_messageId, memberId));
            });
        }

        /// <summary>
        /// Dispatches the member removal for this message on a worker thread, after the caller has
        /// removed the id locally.
        /// </summary>
        public async Task RemoveMember(Guid memberId)
        {
            await Task.Run(() =>
            {
                _messageStore.Dispatch(new Capture.Mobile.State.Messages.Events.MemberRemoved(_messageId, memberId));
            });
        }

        /// <summary>
        /// Fills one of the two modes, chosen by the same string test as the constructor. Commands
        /// are assigned through their properties, so bindings receive them when they change.
        /// </summary>
        internal override async Task Init()
        {
            var appState = App.State;
            try
            {
                if (Message != null)
                {
                    if (_recipientType == RecipientType.Employee.ToString())
                    {
                        // Seeding from the message's stored employee ids makes employees who are
                        // already tagged show as selected.
                        SelectedEmployees = new ObservableCollection<Guid>(Message.Employees);
                        EmployeeList.Clear();
                        // Only enabled employees are listed, and the signed-in device user is
                        // excluded. For example, with three enabled employees, one of whom is the
                        // current user, two are shown.
                        List<EmployeeSummary> employees = _employeeStore.GetItems(e => e.IsEnabled && e.UserId != DeviceSettings.Instance.UserId);
                        // Assigning a new collection raises EmployeeList's change, so the view
                        // rebinds to the filtered list.
                        this.EmployeeList = new ObservableCollection<EmployeeSummary>(employees);

                        OnEmployeeAdded = new Command(async (param) =>
                        {
                            var employee = (EmployeeSummary)param;

                            // The Contains check makes adding idempotent. Tapping the same
                            // employee twice adds the id once and dispatches a single
                            // EmployeeAdded event.
                            if (!SelectedEmployees.Contains(employee.Id))
                            {
                                SelectedEmployees.Add(employee.Id);
                                await AddEmployee(employee.Id);
                            }
                        });
                        OnEmployeeRemoved = new Command(async (param) =>
                        {
                            var employee = (EmployeeSummary)param;

                            // A removal dispatches only when the id is currently selected, so
                            // removing someone who was never tagged sends no event.
                            if (SelectedEmployees.Contains(employee.Id))
                            {
                                SelectedEmployees.Remove(employee.Id);
                                await RemoveEmployee(employee.Id);
                            }
                        });
                    }
                    else
                    {
                        // With no groups, an alert is shown on the main thread, the member list is
                        // hidden and the no-groups message is shown. The commands below are still
                        // built.
                        if (appState.GroupSummaries == null || appState.GroupSummaries.Count == 0)
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await ((Page)this.GetCurrentPage()).DisplayAlert(AppResources.NoGroups, AppResources.NoGroupsBody, AppResources.OkButton);
                            });
                            ShowMembers = false;
                            ShowNoGroupsMessage = true;
                        }
                        else if (appState.MemberSummaries == null || appState.MemberSummaries.Count == 0)
                        {
                            // With groups but no members, the member list is left empty and a
                            // yes/no alert is shown. Only a Yes answer navigates to the reports
                            // page. ShowMembers keeps its constructor value.
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                var result = await ((Page)this.GetCurrentPage()).DisplayAlert(AppResources.NoMembers,
                                   AppResources.NoMembersBody, AppResources.YesButton, AppResources.NoButton);

                                if (result)
                                    await this.SafeNavigate(new ReportsPageModel("#children", false));
                            });
                        }
                        else
                        {
                            // Only the branch that has both groups and members fills the list. The
                            // groups are copied into a new list, and the selection is seeded from
                            // the members already on the message.
                            Groups = new List<GroupSummary>(appState.GroupSummaries);
                            SelectedMembers = new ObservableCollection<Guid>(Message.Members);
                            MemberList.Clear();
                            // Only members that are enabled and not deleted are listed, while
                            // SelectedMembers may still hold ids from the message that are
                            // filtered out here.
                            MemberList = new ObservableCollection<MemberSummary>(appState.MemberSummaries.Where(m => m.IsEnabled && !m.IsDeleted));
                        }

                        // The member commands are built after all three branches, so they exist
                        // even when the list is empty because of missing groups or members.
                        OnMemberAdded = new Command(async (param) =>
                        {
                            var member = (MemberSummary)param;

                            // As with employees, an id already in SelectedMembers is not added
                            // again and produces no second MemberAdded event.
                            if (!SelectedMembers.Contains(member.Id))
                            {
                                SelectedMembers.Add(member.Id);
                                await AddMember(member.Id);
                            }
                        });
                        OnMemberRemoved = new Command(async (param) =>
                        {
                            var member = (MemberSummary)param;

                            // Only a currently selected member is removed locally and reported to
                            // the store through RemoveMember.
                            if (SelectedMembers.Contains(member.Id))
                            {
                                SelectedMembers.Remove(member.Id);
                                await RemoveMember(member.Id);
                            }
                        });
                    }
                }
            }
            catch (Exception)
            {
            }

            // Any exception thrown during the setup above is caught and discarded, so the base
            // Init still runs afterwards.
            await base.Init();
        }
    }
}
