/*
 * Holds the app's shared data: six injected stores plus target, attainment and summary collections
 * that view models read and replace. The target, attainment, config and overdue properties are
 * observable: each setter compares the new value with the old one and raises PropertyChanged only
 * when they differ. The group, member, user and employee collections work differently: the Set
 * overloads swap the backing object without raising any event, and the getters hand out a fresh
 * immutable copy on every read. Changing a collection in place, rather than assigning a new one,
 * notifies no one.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Immutable;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.State.Employees;
using Capture.Mobile.State.Messages;
using Capture.Mobile.State.Notifications;
using Capture.Mobile.State.Organisations;
using Capture.Mobile.State.Posts;
using Capture.Mobile.Shared.Transport;
using Capture.Mobile.State.PhotoBooks;
using Capture.Mobile.ViewModels;
using Capture.Mobile.Shared;
using TargetSummary = Capture.Mobile.ViewModels.TargetSummary;
using UserSummary = Capture.Mobile.Shared.ReadModels.UserSummary;

namespace Capture.Mobile.Common
{
    /// <summary>
    /// Shared state object; listeners subscribe to PropertyChanged to learn when an observable
    /// property gets a new value.
    /// </summary>
    public class ApplicationState : INotifyPropertyChanged
    {

        /// <summary>
        /// Backing fields for the observable properties below; they change only through the
        /// property setters, which raise PropertyChanged.
        /// </summary>
        private List<TargetTransportSummary> targets;
        private List<TargetTransportSummary> flattenedTargets;
        private Dictionary<Guid, List<TargetSummary>> allTargets;
        private Dictionary<Guid, string> allTargetNames;
        private Dictionary<Guid, List<AttainmentLevelTransport>> attainmentLevels;
        private Config actorSystemConfig;
        private bool accountOverdue;

        /// <summary>
        /// Start out empty rather than null, and the Set overloads put an empty collection back in
        /// place of null, so the getters can copy them without a null check.
        /// </summary>
        private List<GroupSummary> _groupSummaries = new List<GroupSummary>();
        private List<UserSummary> _userSummaries = new List<UserSummary>();
        private List<MemberSummary> _memberSummaries = new List<MemberSummary>();
        private List<Guid> _diaryUploads = new List<Guid>();
        private Dictionary<Guid, List<EmployeeSummary>> _employeesByGroup = new Dictionary<Guid, List<EmployeeSummary>>();
        private Dictionary<Guid, List<MemberSummary>> _membersByGroup = new Dictionary<Guid, List<MemberSummary>>();

        /// <summary>
        /// The three target dictionaries are assigned through their setters. Nothing can have
        /// subscribed yet, so no PropertyChanged handler runs, but the dictionaries are non-null
        /// from the start.
        /// </summary>
        public ApplicationState(EmployeeStore employees, PostDetailStore posts, OrganisationStore organisations,
                                    NotificationStore notifications, MessageDetailStore messages, PhotoBookStore photoBooks)
        {
            Employees = employees;
            Posts = posts;
            Organisations = organisations;
            Notifications = notifications;
            Messages = messages;
            PhotoBooks = photoBooks;
            AllTargets = new Dictionary<Guid, List<TargetSummary>>();
            AllTargetNames = new Dictionary<Guid, string>();
            AttainmentLevels = new Dictionary<Guid, List<AttainmentLevelTransport>>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public EmployeeStore Employees { get; }
        public PostDetailStore Posts { get; }
        public NotificationStore Notifications { get; }
        public OrganisationStore Organisations { get; }
        public MessageDetailStore Messages { get; }
        public PhotoBookStore PhotoBooks { get; }

        public List<TargetTransportSummary> Targets
        {
            get => targets;
            set
            {
                // object.Equals is true when both are the same reference or both are null. For a
                // List it compares references, so assigning the same list again after editing it
                // raises nothing; only a different instance does.
                if (Equals(targets, value)) return;
                targets = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Targets)));
            }
        }

        public List<TargetTransportSummary> FlattenedTargets
        {
            get => flattenedTargets;
            set
            {
                if (Equals(flattenedTargets, value)) return;
                flattenedTargets = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(FlattenedTargets)));
            }
        }

        public Dictionary<Guid, List<TargetSummary>> AllTargets
        {
            get => allTargets;
            set
            {
                if (Equals(allTargets, value)) return;
                allTargets = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AllTargets)));
            }
        }

        public Dictionary<Guid, string> AllTargetNames
        {
            get => allTargetNames;
            set
            {
                if (Equals(allTargetNames, value)) return;
                allTargetNames = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AllTargetNames)));
            }
        }

        public Dictionary<Guid, List<AttainmentLevelTransport>> AttainmentLevels
        {
            get => attainmentLevels;
            set
            {
                if (Equals(attainmentLevels, value)) return;
                attainmentLevels = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AttainmentLevels)));
            }
        }
        public Config ActorSystemConfig
        {
            get => actorSystemConfig;
            set
            {
                if (Equals(actorSystemConfig, value)) return;
                actorSystemConfig = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ActorSystemConfig)));
            }
        }
        public bool AccountOverdue
        {
            get => accountOverdue;
            set
            {
                // A plain value comparison, so setting true twice in a row notifies only once.
                if (accountOverdue == value) return;
                accountOverdue = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AccountOverdue)));
            }
        }

        /// <summary>
        /// Every read builds a new immutable snapshot. Later Set calls don't change a snapshot
        /// already taken, and callers can't change the backing list through it.
        /// </summary>
        public IReadOnlyCollection<GroupSummary> GroupSummaries => _groupSummaries.ToImmutableList();

        /// <summary>
        /// The dictionary is copied, but each value is still the same List instance as in the
        /// backing dictionary, so edits to those lists show up through any snapshot.
        /// </summary>
        public IReadOnlyDictionary<Guid, List<EmployeeSummary>> EmployeesByGroup =>
            _employeesByGroup.ToImmutableDictionary();

        public IReadOnlyDictionary<Guid, List<MemberSummary>> MembersByGroup =>
            _membersByGroup.ToImmutableDictionary();

        public IReadOnlyCollection<MemberSummary> MemberSummaries => _memberSummaries.ToImmutableList();
        public IReadOnlyCollection<UserSummary> UserSummaries => _userSummaries.ToImmutableList();
        /// <summary>
        /// Unlike the other summary getters, this returns the live backing list, so callers can add
        /// to it directly until Set replaces it.
        /// </summary>
        public List<Guid> DiaryUploads { get => _diaryUploads; }

        /// <summary>
        /// Set overloads are chosen by argument type and replace the stored collection whole; a
        /// null argument becomes an empty collection. No PropertyChanged is raised.
        /// </summary>
        public void Set(List<GroupSummary> groupSummaries)
        {
            _groupSummaries = groupSummaries ?? new List<GroupSummary>();
        }

        public void Set(List<MemberSummary> memberSummaries)
        {
            _memberSummaries = memberSummaries ?? new List<MemberSummary>();
        }
        public void Set(Dictionary<Guid, List<MemberSummary>> memebrsByGroup)
        {
            _membersByGroup = memebrsByGroup ?? new Dictionary<Guid, List<MemberSummary>>();
        }

        public void Set(List<UserSummary> userSummaries)
        {
            _userSummaries = userSummaries ?? new List<UserSummary>();
        }
        public void Set(Dictionary<Guid, List<EmployeeSummary>> employeesByGroup)
        {
            _employeesByGroup = employeesByGroup ?? new Dictionary<Guid, List<EmployeeSummary>>();
        }
        public void Set(List<Guid> diaryuploads)
        {
            _diaryUploads = diaryuploads ?? new List<Guid>();
        }

        /// <summary>
        /// The ?. call skips the invocation when there are no subscribers.
        /// </summary>
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
