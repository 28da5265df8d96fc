/*
 * Lets the user choose who an observation post is shared with. A picker of publish options decides
 * what the OptionsDisplayLayout panel holds: nothing, a group picker, a role checklist, or a
 * checklist of employees or groups. Each checklist wraps its items in WrappedSelection and listens
 * for IsSelected changes, so every toggle calls the page model's share or unshare method at once.
 * The panel is first built when the page model raises ModelReady, which is subscribed in
 * OnAppearing, and is rebuilt on every picker change. Done removes the page and then notifies the
 * page model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Capture.Mobile.Common;
using Capture.Mobile.Controls;
using Capture.Mobile.Resx;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using WELVOTO.Mobile.Core.State;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamvvm;
using ExtendedPicker = Capture.Common.Controls.ExtendedPicker;

namespace Capture.Mobile.Views.CreateObservationViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShareWithEmployees : CaptureBasePage<ShareWithEmployeesPageModel>
    {
        /// <summary>
        /// The employee checklist now shown, kept so that the next InitializeMultiSelect can remove
        /// it before adding its replacement; without this, picking a second group would stack one
        /// list under another.
        /// </summary>
        private ListView _employeeList;
        /// <summary>
        /// The group checklist now shown, replaced the same way by InitializeMultiSelectGroups.
        /// </summary>
        private ListView _groupList;

        public ShareWithEmployees()
        {
            InitializeComponent();

            ToolbarItem doneButtonToolBarItem = new ToolbarItem(AppResources.Done, null, OnDoneClicked, ToolbarItemOrder.Primary);
            // Compares by text, so a Done item already in ToolbarItems is not added a second time.
            if (ToolbarItems.All(x => x.Text != doneButtonToolBarItem.Text))
            {
                ToolbarItems.Add(doneButtonToolBarItem);
            }
        }

        void OnDoneClicked()
        {
            // The page leaves the navigation stack first; the page model is told it was left only
            // after that.
            Navigation.RemovePage(this);
            this.GetPageModel().OnNavigateAway();
        }

        protected override void OnAppearing()
        {
            // ModelReady starts the first build of the option panel from the picker's current
            // index; the subscription is made each time the page appears.
            this.GetPageModel().ModelReady += Vm_ModelReady;
            base.OnAppearing();
        }

        private async void Vm_ModelReady(object sender, bool e)
        {
            // Rebuilds the panel for whatever ShareOptions currently has selected.
            await PrepareSubView(ShareOptions);
        }

        protected override void OnDisappearing()
        {
            // Releases the page model's subscription while the page is off screen.
            this.GetPageModel().DisposeOfSubscription();
            base.OnDisappearing();
        }

        private async void ShareOptions_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            var optionsPicker = (Picker)sender;
            // The picker index points into PublishOptions, whose strings are parsed into the enum;
            // if parsing fails, option keeps the enum's default value. The model is updated before
            // the panel is rebuilt.
            EmployeePublishOption.TryParse(this.GetPageModel().PublishOptions[optionsPicker.SelectedIndex], out EmployeePublishOption option);
            this.GetPageModel().SetEmployeePublishOption(option);
            await PrepareSubView(optionsPicker);
        }

        private async Task PrepareSubView(Picker picker)
        {
            // SelectedIndex is -1 while nothing is chosen, and the panel is then left as it is.
            if (picker.SelectedIndex >= 0)
            {
                EmployeePublishOption.TryParse(this.GetPageModel().PublishOptions[picker.SelectedIndex], out EmployeePublishOption option);
                switch (option)
                {
                    // NoEmployees leaves the layout untouched, so whatever the last option built
                    // stays shown.
                    case EmployeePublishOption.NoEmployees:
                        break;
                    // This option shows a checklist of active groups rather than employees, and
                    // checking a group shares with it through the page model.
                    case EmployeePublishOption.EmployeesInGroup:
                        OptionsDisplayLayout.Children.Clear();
                        IReadOnlyCollection<GroupSummary> tempGroups = App.State.GroupSummaries;
                        InitializeMultiSelectGroups(tempGroups.ToList());
                        break;
                    // IndividualEmployees and AllEmployees only empty the panel.
                    case EmployeePublishOption.IndividualEmployees:
                        OptionsDisplayLayout.Children.Clear();
                        break;
                    // AllInGroup shows a group picker and, below it, the full employee checklist.
                    case EmployeePublishOption.AllInGroup:
                        OptionsDisplayLayout.Children.Clear();
                        await DisplayGroupSelection(true);
                        break;
                    case EmployeePublishOption.AllEmployees:
                        OptionsDisplayLayout.Children.Clear();
                        break;
                    case EmployeePublishOption.Role:
                        // DisplayRoleSelection clears the panel itself.
                        DisplayRoleSelection();
                        break;
                }
            }
        }

        /// <summary>
        /// Adds a heading and a group picker to the panel. When displayEmployeesOnSelection is
        /// true, picking a group replaces the employee checklist with that group's members. The
        /// only caller shown passes true.
        /// </summary>
        private async Task DisplayGroupSelection(bool displayEmployeesOnSelection)
        {
            var vm = this.GetPageModel();
            OptionsDisplayLayout.Children.Clear();
            Label displayLabel;
            // The option is read again from ShareOptions, and it chooses the heading text.
            EmployeePublishOption.TryParse(vm.PublishOptions[ShareOptions.SelectedIndex], out EmployeePublishOption option);
            if (option == EmployeePublishOption.AllInGroup)
            {
                displayLabel = GenerateLabel(AppResources.FilterByGroup);
            }
            else
            {
                displayLabel = GenerateLabel(AppResources.SelectGroupToShare);
            }
            // The picker's items come from this same list, so its SelectedIndex maps straight back
            // to a GroupSummary.
            IList<GroupSummary> groups = App.State.GroupSummaries.ToList();
            ExtendedPicker groupPicker = new ExtendedPicker
            {
                ItemsSource = groups.Select(x => x.GroupName).ToList(),
            };

            groupPicker.SelectedIndexChanged += async (o, e) =>
            {
                ExtendedPicker entry = o as ExtendedPicker;
                if (entry != null)
                {
                    // Skips the -1 index and the null item that the picker reports when it has no
                    // selection.
                    if (entry.SelectedIndex > -1 && entry.SelectedItem != null)
                    {
                        GroupSummary obj = groups[entry.SelectedIndex];
                        if (obj != null)
                        {
                            if (displayEmployeesOnSelection)
                            {
                                await DisplayGroupEmployees(obj);
                            }
                        }
                    }

                }
            };
            OptionsDisplayLayout.Children.Add(displayLabel);
            OptionsDisplayLayout.Children.Add(groupPicker);

            // For AllInGroup, every employee is listed until a group is picked;
            // DisplayGroupEmployees then swaps the list through _employeeList.
            if (option == EmployeePublishOption.AllInGroup)
            {
                await DisplayAllEmployees();
            }
        }

        private void DisplayRoleSelection()
        {
            var vm = this.GetPageModel();
            // Role names come from the OrganisationRole enum, and each is wrapped with only Item
            // set.
            List<string> shareRoleList = Utils.ConvertEnumToList<OrganisationRole>();
            OptionsDisplayLayout.Children.Clear();

            Label label = GenerateLabel(AppResources.SelectRoleToShare);
            List<WrappedSelection<string>> stringItemsWrap = shareRoleList.Select((string item) => new WrappedSelection<string>() { Item = item }).ToList();
            foreach (var sfItem in stringItemsWrap)
            {
                sfItem.PropertyChanged += (object o, System.ComponentModel.PropertyChangedEventArgs e) =>
                {
                    var obj = (WrappedSelection<string>)o;
                    if (e.PropertyName == nameof(WrappedSelection<string>.IsSelected))
                    {
                        // The stored name is parsed back into the role before the page model is
                        // called.
                        OrganisationRole.TryParse(obj.Item, out OrganisationRole role);
                        if (obj.IsSelected)
                        {
                            vm.ShareWithEmployeesInRole(role);
                        }
                        else
                        {
                            vm.UnShareWithEmployeesInRole(role);
                        }
                    }
                };
            }

            ListView roleList = new ListView
            {
                ItemsSource = stringItemsWrap,
                ItemTemplate = new DataTemplate(() => new WrappedItemSelectionTemplate("Item")),
                BackgroundColor = Color.White,
            };

            // A tap flips IsSelected, which runs the handler above. Clearing SelectedItem raises
            // ItemSelected again with null, which the guard ignores, and it lets the same row be
            // tapped again.
            roleList.ItemSelected += (sender, e) =>
            {
                if (e.SelectedItem == null)
                {
                    return;
                }

                WrappedSelection<string> selection = (WrappedSelection<string>)e.SelectedItem;
                selection.IsSelected = !selection.IsSelected;
                ((ListView)sender).SelectedItem = null;
            };

            OptionsDisplayLayout.Children.Add(label);
            OptionsDisplayLayout.Children.Add(roleList);
        }

        private async Task DisplayAllEmployees()
        {
            // Lists enabled employees other than the signed-in user; an empty or null store shows
            // an alert instead.
            IReadOnlyCollection<EmployeeSummary> allEmployees = App.State.Employees.GetState();
            if (allEmployees != null && allEmployees.Any())
            {
                // For example, with A enabled, B disabled and C as the device's user, only A is
                // listed.
                InitializeMultiSelect(allEmployees.Where(x => x.IsEnabled && x.UserId != DeviceSettings.Instance.UserId).ToList());
            }
            else
            {
                await DisplayAlert(AppResources.NoEmployeesInGroupTitle, AppResources.NoEmployeesInGroupBody,
                   AppResources.OkButton);
            }
        }

        private async Task DisplayGroupEmployees(GroupSummary groupSummary)
        {
            // A group with a null or empty member list gets the same alert as an empty store.
            List<EmployeeSummary> employeeSummaries = App.State.EmployeesByGroup[groupSummary.Id];
            if (employeeSummaries != null && employeeSummaries.Any())
            {
                InitializeMultiSelect(employeeSummaries);
            }
            else
            {
                await DisplayAlert(AppResources.NoEmployeesInGroupTitle, AppResources.NoEmployeesInGroupBody,
                    AppResources.OkButton);
            }
        }

        /// <summary>
        /// Builds the employee checklist. A null or empty input returns at once and leaves the
        /// panel unchanged.
        /// </summary>
        private void InitializeMultiSelect(List<EmployeeSummary> groupEmployees)
        {
            if (groupEmployees == null || !groupEmployees.Any())
            {
                return;
            }

            // Disabled employees are removed, including those in a group's member list.
            groupEmployees = groupEmployees.Where(x => x.IsEnabled).ToList();
            var vm = this.GetPageModel();

            // The wrapped items are stored on the page model. An item starts checked when its Id
            // is already in CurrentPost.SharedEmployeeSummaries.
            vm.WrappedItems = groupEmployees.Select((item) => new WrappedSelection<EmployeeSummary>()
            {
                Item = item,
                IsSelected = vm.CurrentPost.SharedEmployeeSummaries != null && vm.CurrentPost.SharedEmployeeSummaries.Any(x => x.Id == item.Id)
            }).ToList();

            foreach (var sfItem in vm.WrappedItems)
            {
                // The handlers are attached after the initial IsSelected values are set, so the
                // pre-checked items do not share again.
                sfItem.PropertyChanged += (object o, System.ComponentModel.PropertyChangedEventArgs e) =>
                {
                    WrappedSelection<EmployeeSummary> ws = (WrappedSelection<EmployeeSummary>)o;
                    if (e.PropertyName == nameof(WrappedSelection<EmployeeSummary>.IsSelected))
                    {
                        if (ws.IsSelected)
                        {
                            // The list is created when first needed so that the Any check below
                            // does not meet null.
                            if(vm.CurrentPost.SharedEmployeeSummaries == null)
                            {
                                vm.CurrentPost.SharedEmployeeSummaries = new List<EmployeeSummary>();
                            }
                            // An Id already in the shared list is not shared again.
                            if (!vm.CurrentPost.SharedEmployeeSummaries.Any(x => x.Id == ws.Item.Id))
                            {
                                vm.ShareWithEmployee(ws.Item.Id);
                            }
                        }
                        else
                        {
                            // Unsharing goes straight to the page model without a membership
                            // check.
                            vm.UnShareWithEmployee(ws.Item.Id);
                        }
                    }
                };
            }

            ListView newEmployeeList = new ListView
            {
                ItemsSource = vm.WrappedItems,
                ItemTemplate = new DataTemplate(() => new WrappedItemSelectionTemplate("Item.DisplayName")),
                BackgroundColor = Color.White,
            };

            newEmployeeList.ItemSelected += (sender, e) =>
            {
                if (e.SelectedItem == null)
                {
                    return;
                }

                WrappedSelection<EmployeeSummary> selection = (WrappedSelection<EmployeeSummary>)e.SelectedItem;
                selection.IsSelected = !selection.IsSelected;
                ((ListView)sender).SelectedItem = null;
            };

            newEmployeeList.HorizontalOptions = LayoutOptions.FillAndExpand;
            // The old list is removed only if it is still in the panel; callers that clear the
            // panel have already taken it out.
            if (_employeeList != null && OptionsDisplayLayout.Children != null && OptionsDisplayLayout.Children.Contains(_employeeList))
            {
                OptionsDisplayLayout.Children.Remove(_employeeList);
            }

            _employeeList = newEmployeeList;

            OptionsDisplayLayout.Children.Add(newEmployeeList);
        }

        /// <summary>
        /// Builds the group checklist in the same way as InitializeMultiSelect. It returns when no
        /// group is active.
        /// </summary>
        private void InitializeMultiSelectGroups(List<GroupSummary> groups)
        {
            if (groups == null || !groups.Any(x => x.IsActive))
            {
                return;
            }

            groups = groups.Where(x => x.IsActive).ToList();
            var vm = this.GetPageModel();

            // A group starts checked when its Id is already in
            // CurrentPost.SharedWithEmployeesGroups.
            var groupItemsWrap = groups.Select((item) => new WrappedSelection<GroupSummary>()
            {
                Item = item,
                IsSelected = vm.CurrentPost.SharedWithEmployeesGroups != null && vm.CurrentPost.SharedWithEmployeesGroups.Any(x => x.Id == item.Id)
            }).ToList();

            foreach (var sfItem in groupItemsWrap)
            {
                sfItem.PropertyChanged += (object o, System.ComponentModel.PropertyChangedEventArgs e) =>
                {
                    WrappedSelection<GroupSummary> ws = (WrappedSelection<GroupSummary>)o;
                    if (e.PropertyName == nameof(WrappedSelection<GroupSummary>.IsSelected))
                    {
                        if (ws.IsSelected)
                        {
                            // Sharing or unsharing a group is passed to the page model by group
                            // Id.
                            vm.ShareWithEmployeesInGroup(ws.Item.Id);
                        }
                        else
                        {
                            vm.UnShareWithEmployeesInGroup(ws.Item.Id);
                        }
                    }
                };
            }

            ListView newGroupList = new ListView
            {
                ItemsSource = groupItemsWrap,
                ItemTemplate = new DataTemplate(() => new WrappedItemSelectionTemplate("Item.GroupName")),
                BackgroundColor = Color.White,
            };

            newGroupList.ItemSelected += (sender, e) =>
            {
                if (e.SelectedItem == null)
                {
                    return;
                }

                WrappedSelection<GroupSummary> selection = (WrappedSelection<GroupSummary>)e.SelectedItem;
                selection.IsSelected = !selection.IsSelected;
                ((ListView)sender).SelectedItem = null;
            };

            newGroupList.HorizontalOptions = LayoutOptions.FillAndExpand;
            if (_groupList != null && OptionsDisplayLayout.Children != null && OptionsDisplayLayout.Children.Contains(_groupList))
            {
                OptionsDisplayLayout.Children.Remove(_groupList);
            }

            _groupList = newGroupList;

            OptionsDisplayLayout.Children?.Add(_groupList);
            // Asks the panel to lay out again after the list is added.
            OptionsDisplayLayout.ForceLayout();
        }

        private Label GenerateLabel(string text)
        {
            // BaseResourceKey bases the style on the HeadingText resource. The properties set here
            // take precedence over that style.
            Label displayLabel = new Label()
            {
                Text = text,
                Style = new Style(typeof(Label)) { BaseResourceKey = "HeadingText" },
                Margin = new Thickness(5, 5, 0, 5),
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            };
            return displayLabel;
        }
    }
}
