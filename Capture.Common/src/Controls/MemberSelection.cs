/*
 * A Xamarin.Forms view that lets the user pick a group, then tick members of that group in a list.
 * Group inputs (GroupSource, MembersByGroup) feed SetUpGroups, which fills the picker. Picking a
 * group copies that group's members into FilteredMemberSummaries and rebuilds the rows. Member
 * inputs (ItemSource, SelectedMembers) feed SetUpMembers, which creates a fresh row collection and
 * rebuilds it from FilteredMemberSummaries, not from ItemSource directly. Each row carries a
 * handler that keeps SelectedMembers in step with its IsSelected flag and runs the add or remove
 * command.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Capture.Common.Common;
using Capture.Mobile.Shared.ReadModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AsNum.XFControls;

namespace Capture.Common.Controls {
    public partial class MemberSelection : ContentView {
        /// <summary>
        /// Executed with the GroupSummary chosen in the group picker, before the member rows are
        /// filtered to that group.
        /// </summary>
        public ICommand OnGroupIndexChanged { get => (ICommand)GetValue(OnGroupIndexChangedProperty);
            set {
                if (Equals(OnGroupIndexChanged, value)) {
                    return;
                }

                SetValue(OnGroupIndexChangedProperty, value);
                OnPropertyChanged(nameof(OnGroupIndexChanged));
            }
        }
        /// <summary>
        /// Executed with the MemberSummary whose Id was just added to SelectedMembers; it is not
        /// run when the Id was already in the list.
        /// </summary>
        public ICommand OnMemberAdded { get => (ICommand)GetValue(OnMemberAddedProperty);
            set {
                if (Equals(OnMemberAdded, value)) {
                    return;
                }

                SetValue(OnMemberAddedProperty, value);
                OnPropertyChanged(nameof(OnMemberAdded));
            }
        }
        /// <summary>
        /// Executed with the MemberSummary whose Id was just removed from SelectedMembers; the list
        /// is changed in place and not reassigned.
        /// </summary>
        public ICommand OnMemberRemoved { get => (ICommand)GetValue(OnMemberRemovedProperty);
            set {
                if (Equals(OnMemberRemoved, value)) {
                    return;
                }

                SetValue(OnMemberRemovedProperty, value);
                OnPropertyChanged(nameof(OnMemberRemoved));
            }
        }
        /// <summary>
        /// Rows shown by LstMembers; SetUpMembers replaces this collection, and UpdateWrappedItems
        /// clears and refills it.
        /// </summary>
        private ObservableCollection<WrappedSelection<MemberSummary>> _items;

        public ObservableCollection<WrappedSelection<MemberSummary>> WrappedItems {
            get => _items;
            set {
                if (Equals(_items, value)) {
                    return;
                }

                _items = value;
                OnPropertyChanged(nameof(WrappedItems));
            }
        }

        private List<MemberSummary> _memberSummaries;

        public List<MemberSummary> MembersList {
            get => _memberSummaries;
            set {
                if (Equals(_memberSummaries, value)) {
                    return;
                }

                _memberSummaries = value;
                OnPropertyChanged(nameof(MembersList));
            }
        }

        private List<GroupSummary> _groups;

        public List<GroupSummary> Groups {
            get => _groups;
            set {
                if (Equals(_groups, value)) {
                    return;
                }

                _groups = value;
                OnPropertyChanged(nameof(Groups));
            }
        }

        /// <summary>
        /// Picker labels built in the same order as GroupSource, so a picker index maps straight
        /// back to a position in GroupSource.
        /// </summary>
        private ObservableCollection<string> _groupNames;

        private ObservableCollection<string> GroupNames {
            get => _groupNames;
            set {
                if (Equals(_groupNames, value)) {
                    return;
                }

                _groupNames = value;
                OnPropertyChanged(nameof(GroupNames));
            }
        }

        /// <summary>
        /// Members of the group last picked; the only source UpdateWrappedItems builds rows from.
        /// </summary>
        private List<MemberSummary> _filteredMemberSummaries;

        public List<MemberSummary> FilteredMemberSummaries {
            get => _filteredMemberSummaries;
            set {
                if (Equals(_filteredMemberSummaries, value)) {
                    return;
                }

                _filteredMemberSummaries = value;
                OnPropertyChanged(nameof(FilteredMemberSummaries));
            }
        }

        /// <summary>
        /// Keyed by group Id. A picked group with no entry here leaves the current rows unchanged.
        /// </summary>
        public Dictionary<Guid, List<MemberSummary>> MembersByGroup {
            get => (Dictionary<Guid, List<MemberSummary>>)GetValue(MembersByGroupProperty);
            set {
                if (Equals(MembersByGroup, value)) {
                    return;
                }

                SetValue(MembersByGroupProperty, value);
                OnPropertyChanged(nameof(MembersByGroup));
            }
        }

        /// <summary>
        /// A change to either group input, this one or MembersByGroup, re-runs SetUpGroups.
        /// </summary>
        public static readonly BindableProperty GroupSourceProperty = BindableProperty.Create(propertyName: nameof(GroupSource),
            returnType: typeof(IEnumerable<GroupSummary>),
            declaringType: typeof(MemberSelection),
            defaultValue: Enumerable.Empty<GroupSummary>(),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: MembersByGroupChanged);

        /// <summary>
        /// A change to either member input, this one or SelectedMembers, re-runs SetUpMembers.
        /// </summary>
        public static readonly BindableProperty ItemSourceProperty = BindableProperty.Create(propertyName: nameof(ItemSource),
            returnType: typeof(IEnumerable<MemberSummary>),
            declaringType: typeof(MemberSelection),
            defaultValue: Enumerable.Empty<MemberSummary>(),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: ItemsChanged);

        public static readonly BindableProperty OnGroupIndexChangedProperty = BindableProperty.Create(propertyName: nameof(OnGroupIndexChanged),
            returnType: typeof(ICommand),
            declaringType: typeof(MemberSelection),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty OnMemberAddedProperty = BindableProperty.Create(propertyName: nameof(OnMemberAdded),
            returnType: typeof(ICommand),
            declaringType: typeof(MemberSelection),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty OnMemberRemovedProperty = BindableProperty.Create(propertyName: nameof(OnMemberRemoved),
            returnType: typeof(ICommand),
            declaringType: typeof(MemberSelection),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// The defaultValueCreator gives each control its own list. This matters because the row
        /// handlers add to and remove from this list in place.
        /// </summary>
        public static readonly BindableProperty SelectedMembersProperty = BindableProperty.Create(propertyName: nameof(SelectedMembers),
            returnType: typeof(List<Guid>),
            declaringType: typeof(MemberSelection),
            defaultValueCreator: b => new List<Guid>(),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: ItemsChanged);

        public static readonly BindableProperty MembersByGroupProperty = BindableProperty.Create(propertyName: nameof(MembersByGroup),
            returnType: typeof(Dictionary<Guid, List<MemberSummary>>),
            declaringType: typeof(MemberSelection),
            defaultValue: new Dictionary<Guid, List<MemberSummary>>(),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: MembersByGroupChanged);

        /// <summary>
        /// Creates the collection before filling it, because UpdateWrappedItems only clears the
        /// collection and never creates one. The list view is pointed at the new collection each
        /// time.
        /// </summary>
        public void SetUpMembers() {
            WrappedItems = new ObservableCollection<WrappedSelection<MemberSummary>>();
            UpdateWrappedItems();
            LstMembers.ItemsSource = WrappedItems;
        }


        /// <summary>
        /// Expects WrappedItems to exist already. For example, three members with one disabled give
        /// two rows sorted by FullName.
        /// </summary>
        private void UpdateWrappedItems() {
            WrappedItems.Clear();

            // The list stays empty when no group has been picked yet or the picked group has no
            // members.
            if (FilteredMemberSummaries == null || !FilteredMemberSummaries.Any()) return;

            var items = FilteredMemberSummaries.Where(m => m != null && m.IsEnabled && !m.IsDeleted).OrderBy(m => m.FullName)
                                               .Select(item => new WrappedSelection<MemberSummary> {
                                                   Item = item, IsSelected = SelectedMembers != null && SelectedMembers.Contains(item.Id),
                                                   AvatarInitials = Utils.GetInitials(item.ForeName, item.SurName)
                                               })
                                               .ToList();


            // Handlers are attached before the rows are added, so every later IsSelected change on
            // a row updates SelectedMembers.
            foreach (var o in items) {
                o.PropertyChanged += (s, e) => {
                    if (e.PropertyName != nameof(WrappedSelection<MemberSummary>.IsSelected)) return;

                    // Assigning a new list raises ItemsChanged, which rebuilds the wrapped rows, so
                    // it is assigned only once the ID is in it.
                    var selected = SelectedMembers ?? new List<Guid>();

                    WrappedSelection<MemberSummary> ms = (WrappedSelection<MemberSummary>)s;

                    // The Any checks keep duplicate Ids out of the list and stop a command from
                    // running twice for the same Id.
                    if (ms.IsSelected) {
                        if (!selected.Any(x => x == ms.Item.Id)) {
                            selected.Add(ms.Item.Id);
                            // When SelectedMembers already held a list, this is the same instance,
                            // so the setter returns early and no rebuild happens. Only a null list
                            // turns into a new assignment here.
                            SelectedMembers = selected;
                            OnMemberAdded?.Execute(ms.Item);
                        }
                    } else {
                        if (selected.Any(x => x == ms.Item.Id)) {
                            selected.Remove(ms.Item.Id);
                            OnMemberRemoved?.Execute(ms.Item);
                        }
                    }
                };
            }

            WrappedItems.AddRange(items);

            // Each row requests a fixed 60 units of height; for example, 4 rows give 240.
            LstMembers.HeightRequest = WrappedItems.Count * 60;
        }

        /// <summary>
        /// With no groups it returns before touching the picker, so the picker keeps its previous
        /// options, command and visibility.
        /// </summary>
        public void SetUpGroups() {
            if (GroupSource == null || !GroupSource.Any()) return;

            GroupNames = new ObservableCollection<string>(GroupSource.Select(g => g.GroupName)
                                                                     .ToList());

            LstGroups.SelectOptions = GroupNames;
            // The command is replaced on each call, so picker indexes always refer to the
            // GroupSource current at the last call.
            LstGroups.PickerIndexChanged = new Command(param => {
                // Treats the picker index as a position in GroupSource, which holds because
                // GroupNames was projected from it in the same order.
                GroupSummary g = GroupSource?.ElementAt(LstGroups.SelectedIndex);

                // The command runs before the lookup, so MembersByGroup is read as it stands after
                // the command returns.
                OnGroupIndexChanged?.Execute(g);

                if (g != null && MembersByGroup != null && MembersByGroup.ContainsKey(g.Id)) {
                    FilteredMemberSummaries = MembersByGroup[g.Id];

                    UpdateWrappedItems();
                }
            });

            LstGroups.IsVisible = true;
        }

        public IEnumerable<MemberSummary> ItemSource { get => (IEnumerable<MemberSummary>)GetValue(ItemSourceProperty);
            set {
                if (Equals(ItemSource, value)) {
                    return;
                }

                SetValue(ItemSourceProperty, value);
                OnPropertyChanged(nameof(ItemSource));
            }
        }

        public IEnumerable<GroupSummary> GroupSource { get => (IEnumerable<GroupSummary>)GetValue(GroupSourceProperty);
            set {
                if (Equals(GroupSource, value)) {
                    return;
                }

                SetValue(GroupSourceProperty, value);
                OnPropertyChanged(nameof(GroupSource));
            }
        }

        /// <summary>
        /// The setter compares by Equals and skips SetValue for the same instance, so mutating the
        /// list in place raises no callback.
        /// </summary>
        public List<Guid> SelectedMembers { get => (List<Guid>)GetValue(SelectedMembersProperty);
            set {
                if (Equals(SelectedMembers, value)) {
                    return;
                }

                SetValue(SelectedMembersProperty, value);
                OnPropertyChanged(nameof(SelectedMembers));
            }
        }

        /// <summary>
        /// Shared change callback for ItemSource and SelectedMembers; any bindable that is not a
        /// MemberSelection is ignored.
        /// </summary>
        static void ItemsChanged(BindableObject bindable, object oldValue, object newValue) {
            (bindable as MemberSelection)?.SetUpMembers();
        }

        /// <summary>
        /// Shared change callback for GroupSource and MembersByGroup, rebuilding the group picker.
        /// </summary>
        static void MembersByGroupChanged(BindableObject bindable, object oldValue, object newValue) {
            (bindable as MemberSelection)?.SetUpGroups();
        }
    }
}
