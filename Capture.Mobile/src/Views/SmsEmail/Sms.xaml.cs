/*
 * Drives an SMS compose page. The user picks a group, chooses students through MembersList or
 * employees through EmployeeList, types a message of at most 159 characters, and sends it through
 * SmsEmailService. The page and its SmsPageModel share state: the page assigns the model's
 * TagMembers and TagEmployees commands, and each picker writes selections into StudentItem and
 * TeacherList through the model's add and delete methods. Opening a picker hides the compose grid
 * and swaps the toolbar to Done, All and None. Done brings back the grid and a single Send item,
 * and writes a count summary. After a send, per-recipient DND and invalid-number errors are mapped
 * back to names for one alert, and on success or any named error the model is reset and the page
 * removes itself from navigation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Capture.Common.Models;
using Capture.Mobile.Common;
using Capture.Mobile.Controls;
using Capture.Mobile.Extensions;
using Capture.Mobile.Resx;
using Capture.Mobile.Services;
using Capture.Mobile.Services.LocalModels;
using Capture.Mobile.Shared.ReadModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamvvm;

namespace Capture.Mobile.Views.SmsEmail
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Sms : CaptureBasePage<SmsPageModel>
    {
        /// <summary>
        /// Builds the page with both picker lists hidden, so the compose grid is what shows first,
        /// and with no navigation back button; OnDoneClicked turns the back button on again.
        /// </summary>
        public Sms()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
            MembersList.IsVisible = false;
            EmployeeList.IsVisible = false;
        }

        /// <summary>
        /// Adds the Send toolbar item and assigns the model's TagMembers command on every
        /// appearance. Both run in one callback queued with BeginInvokeOnMainThread, because they
        /// change the toolbar and a bound command.
        /// </summary>
        protected override void OnAppearing()
        {
            var vm = this.GetPageModel();
            // The handler is attached on every appearance, before the model's Init starts; each
            // appearance adds one more subscription.
            vm.ModelReady += Vm_ModelReady;
            Device.BeginInvokeOnMainThread(() =>
            {
                ToolbarItem sendButtonToolBarItem = new ToolbarItem(AppResources.Send, null, async () => await SendSms(), ToolbarItemOrder.Primary);
                // Toolbar items are matched by their text, so a Send item left from an earlier
                // appearance is kept and no second one is added.
                if (ToolbarItems.All(x => x.Text != sendButtonToolBarItem.Text))
                {
                    ToolbarItems.Add(sendButtonToolBarItem);
                }
                vm.TagMembers = new Command(async () =>
                {

                    // WrapType "M" is recorded before the group check, so a later Done updates
                    // SelectedStudentName rather than SelectedTeacherName.
                    vm.WrapType = "M";
                    // The alert shows when no group was picked by either name or object, or when
                    // SelectedIndex is -1. For example, a GroupSelected object with SelectedIndex
                    // still -1 gets the alert, and the picker is not built.
                    if ((string.IsNullOrEmpty(vm.SelectedGroupName) && vm.GroupSelected == null) || vm.SelectedIndex == -1)
                    {
                        await DisplayAlert(AppResources.Attention, AppResources.selectGroup, AppResources.OkButton);
                    }
                    else
                    {
                        await InitializeMultiSelect();
                    }
                });
            });
            base.OnAppearing();
        }

        /// <summary>
        /// Runs when the model raises ModelReady. It warns when GroupNames is null or empty, then
        /// assigns TagEmployees, so the employee button has no command until the model reports
        /// ready. The warning does not stop the assignment.
        /// </summary>
        private async void Vm_ModelReady(object sender, bool e)
        {
            var sms = this.GetPageModel();
            if (sms.GroupNames == null || sms.GroupNames.Count <= 0)
            {
                await DisplayAlert(AppResources.NoGroups, AppResources.NoGroupsBody, AppResources.OkButton);
            }
            sms.TagEmployees = new Command(async () =>
            {
                // WrapType "E" makes a later Done update SelectedTeacherName instead of the
                // student summary.
                sms.WrapType = "E";
                if (sms.SelectedGroupName == null && sms.SelectedGroupName == "" && sms.GroupSelected == null || sms.SelectedIndex == -1)
                {
                    await DisplayAlert(AppResources.Attention, AppResources.selectGroup, AppResources.OkButton);
                }
                else
                {
                    // The employee picker is built from the cached employee state, not from the
                    // chosen group.
                    await InitializeMultiSelectEmployee();
                }
            });
        }

        /// <summary>
        /// Closes whichever picker is open and returns to the compose grid. The back button comes
        /// back, and the toolbar is rebuilt with only Send in place of Done, All and None. WrapType
        /// picks which summary to write: three selected students give SelectedStudentName "(3)",
        /// and a null or empty list gives "".
        /// </summary>
        async Task OnDoneClicked()
        {
            await _completedTask;
            var sms = this.GetPageModel();
            MembersList.IsVisible = false;
            EmployeeList.IsVisible = false;
            sms.smsGrid = true;
            // After Clear, the text check below cannot find a Send item, so one is always added
            // here.
            ToolbarItems.Clear();
            NavigationPage.SetHasBackButton(this, true);
            ToolbarItem sendButtonToolBarItem = new ToolbarItem(AppResources.Send, null, async () => await SendSms(), ToolbarItemOrder.Primary);
            if (ToolbarItems.All(x => x.Text != sendButtonToolBarItem.Text))
            {
                ToolbarItems.Add(sendButtonToolBarItem);
            }
            // Any WrapType other than "M" or "E" leaves both summaries as they were.
            if (sms.WrapType == "M")
            {
                if (sms.StudentItem == null || sms.StudentItem.Count == 0)
                {
                    sms.SelectedStudentName = "";
                }
                else
                {
                    sms.SelectedStudentName = "(" + sms.StudentItem.Count.ToString() + ")";
                }
            }
            else if (sms.WrapType == "E")
            {
                if (sms.TeacherList == null || sms.TeacherList.Count == 0)
                {
                    sms.SelectedTeacherName = "";
                }
                else
                {
                    sms.SelectedTeacherName = "(" + sms.TeacherList.Count.ToString() + ")";
                }
            }
        }

        /// <summary>
        /// Keeps the message at 159 characters or fewer and shows how many remain, e.g. 150
        /// characters give "(9 Char)". When the text goes over the limit, its last character is cut
        /// and written back to the editor. That write raises TextChanged again, so text pasted at
        /// 162 characters is trimmed one character per event until 159 remain and the label reads
        /// "(0 Char)".
        /// </summary>
        void txtmessage_TextChanged(Object sender, TextChangedEventArgs e)
        {
            try
            {
                var maxLength = 159;
                // The label changes only while the remainder is not negative. In an over-limit
                // pass it keeps its old value until the nested event for the trimmed text updates
                // it.
                if (txtmessage.Text != null && maxLength - txtmessage.Text.Length >= 0)
                {
                    lblcharacter.Text = "(" + (maxLength - txtmessage.Text.Length).ToString() + " Char)";
                }
                var edittext = sender as Editor;
                var text = edittext.Text;
                if (!string.IsNullOrEmpty(text))
                {
                    if (text.Length > maxLength)
                    {
                        // This drops the final character of the text, not the character at the
                        // cursor, so typing in the middle of a full message cuts the end of the
                        // message.
                        text = text.Remove(text.Length - 1);
                        edittext.Text = text;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Marks every unselected student row as selected and adds its member to the model. Setting
        /// IsSelected also fires the row handler attached in InitializeMultiSelect, which calls
        /// AddMember when StudentItem lacks the item. AddMember is therefore reached from both that
        /// handler and this loop.
        /// </summary>
        void SelectAll()
        {
            var vm = this.GetPageModel();
            foreach (var item in vm.WrappedItems.Where(x => !x.IsSelected))
            {
                item.IsSelected = true;
                vm.AddMember(item.Item);
            }
        }

        /// <summary>
        /// Deselects every selected student row and removes each member from the model by Id. The
        /// row handler also reacts to the IsSelected change.
        /// </summary>
        void SelectNone()
        {
            var vm = this.GetPageModel();
            foreach (var item in vm.WrappedItems.Where(x => x.IsSelected))
            {
                item.IsSelected = false;
                vm.DeleteMember(item.Item.Id);
            }
        }

        /// <summary>
        /// Selects every unselected employee row and adds each through AddEmployee. The employee
        /// row handler also sees the change.
        /// </summary>
        void SelectAllEmp()
        {
            var vm = this.GetPageModel();
            foreach (var item in vm.EmpWrappedItems.Where(x => !x.IsSelected))
            {
                item.IsSelected = true;
                vm.AddEmployee(item.Item);
            }
        }

        /// <summary>
        /// Deselects every selected employee row and removes each by Id through DeleteEmployee.
        /// </summary>
        void SelectNoneEmp()
        {
            var vm = this.GetPageModel();
            foreach (var item in vm.EmpWrappedItems.Where(x => x.IsSelected))
            {
                item.IsSelected = false;
                vm.DeleteEmployee(item.Item.Id);
            }
        }

        /// <summary>
        /// Row tap handler shared by both pickers, typed by the wrapped item type. It flips
        /// IsSelected, which the wrapper's PropertyChanged handler turns into an add or a delete on
        /// the model. It then clears the ListView selection so that tapping the same row again
        /// raises ItemSelected. Clearing the selection raises ItemSelected with null, and the first
        /// check returns on that.
        /// </summary>
        private void ToggleSelected<T>(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null) return;
            // T must match the list's items: MembersList is wired with MemberSummary and
            // EmployeeList with EmployeeSummary.
            var item = (WrappedSelection<T>)e.SelectedItem;
            item.IsSelected = !item.IsSelected;
            ((ListView)sender).SelectedItem = null;
        }

        /// <summary>
        /// Validates the input, sends one request, then turns per-recipient errors into names for a
        /// single alert. Loading is set at the start and cleared at the end or in the catch. An
        /// exception from the service or from building the alerts is shown in an Attention alert
        /// and does not leave this method.
        /// </summary>
        async Task SendSms()
        {
            var vm = this.GetPageModel();
            try
            {
                vm.Loading = true;
                // Fails on no group index, no StudentItem list, or a null or empty message. An
                // empty but non-null StudentItem passes this check and is stopped by the next
                // branch with its own text. A send with teachers chosen but no students therefore
                // ends at one of these two alerts.
                if (vm.SelectedIndex == -1 || vm.StudentItem == null || vm.Message == null || vm.Message?.Length == 0)
                {
                    await DisplayAlert(AppResources.Required, AppResources.Required, AppResources.OkButton);
                }
                else if (!vm.StudentItem.Any())
                {
                    vm.Loading = false;
                    await DisplayAlert(AppResources.Required, AppResources.PleaseSelectStudentsTeachers, AppResources.OkButton);
                }
                else
                {
                    // AllStudents and AllTeachers are fixed false and Groups stays an empty list,
                    // so recipients come only from the explicit member and teacher Id lists.
                    var sendSms = new SmsMessage();
                    sendSms.AllStudents = false;
                    sendSms.AllTeachers = false;
                    List<Guid> MemberIdList = new List<Guid>();
                    List<Guid> GroupsIdList = new List<Guid>();

                    if (vm.StudentItem != null)
                    {
                        foreach (var item in vm.StudentItem)
                        {

                            // Skips entries whose ForeName is "all" in any letter case; "All" and
                            // "ALL" are both left out of the member Ids.
                            if (item.ForeName.ToLower() != "all")
                            {
                                MemberIdList.Add(item.Id);
                            }
                        }
                    }

                    sendSms.Members = MemberIdList;
                    // Teachers is null, not an empty list, when the model has no TeacherList.
                    sendSms.Teachers = vm.TeacherList?.Select(x => x.Id).ToList();
                    sendSms.Groups = GroupsIdList;
                    sendSms.Message = vm.Message;
                    // The request copies the SmsMessage fields one by one; only this request
                    // object is passed to the service.
                    var sendSmsRequest = new SendSmsRequest
                    {
                        Message = sendSms.Message,
                        AllStudents = sendSms.AllStudents,
                        AllTeachers = sendSms.AllTeachers,
                        Groups = sendSms.Groups,
                        Members = sendSms.Members,
                        Teachers = sendSms.Teachers
                    };
                    var response = new SmsResponse();
                    response = await new SmsEmailService().SendSms(sendSmsRequest);
                    StringBuilder StudentSb = new StringBuilder();
                    StringBuilder TeacherSB = new StringBuilder();
                    StringBuilder StudentSbPhone = new StringBuilder();
                    StringBuilder TeacherSBPhone = new StringBuilder();
                    var pageModel = this.GetPageModel();
                    // Errors maps an SmsError kind to a collection of recipient Ids. Each Id is
                    // searched in both StudentItem and TeacherList, so it can add a name to a
                    // student builder, a teacher builder, or neither. Names are joined with
                    // newlines: two DoNotDisturb student Ids for A and B give StudentSb "A\nB".
                    if (response.Errors != null && response.Errors.Count > 0)
                    {
                        foreach (var item in response.Errors)
                        {
                            // InvalidNumber errors fill StudentSbPhone and TeacherSBPhone; the
                            // builders without "Phone" hold DND names.
                            if (item.Key == SmsError.InvalidNumber)
                            {
                                foreach (var usrPhone in item.Value)
                                {
                                    if (pageModel.StudentItem != null && pageModel.StudentItem.Count > 0)
                                    {
                                        foreach (var usr in pageModel.StudentItem)
                                        {
                                            if (usr.Id == usrPhone)
                                            {
                                                StudentSbPhone.Append(StudentSbPhone.Length == 0 ? usr.FullName : "\n" + usr.FullName);
                                            }
                                        }
                                    }

                                    if (pageModel.TeacherList != null && pageModel.TeacherList.Count > 0)
                                    {
                                        foreach (var usr in pageModel.TeacherList)
                                        {
                                            if (usr.Id == usrPhone)
                                            {
                                                TeacherSBPhone.Append(TeacherSBPhone.Length == 0 ? usr.DisplayName : "\n" + usr.DisplayName);
                                            }
                                        }
                                    }


                                }
                            }
                            else if (item.Key == SmsError.DoNotDisturb)
                            {
                                // DoNotDisturb errors fill StudentSb and TeacherSB. Error kinds
                                // other than these two add no names.
                                foreach (var usrPhone in item.Value)
                                {
                                    if (pageModel.StudentItem != null && pageModel.StudentItem.Count > 0)
                                    {
                                        foreach (var usr in pageModel.StudentItem)
                                        {
                                            if (usr.Id == usrPhone)
                                            {
                                                StudentSb.Append(StudentSb.Length == 0 ? usr.FullName : "\n" + usr.FullName);
                                            }
                                        }
                                    }

                                    if (pageModel.TeacherList != null && pageModel.TeacherList.Count > 0)
                                    {
                                        foreach (var usr in pageModel.TeacherList)
                                        {
                                            if (usr.Id == usrPhone)
                                            {
                                                TeacherSB.Append(TeacherSB.Length == 0 ? usr.DisplayName : "\n" + usr.DisplayName);
                                            }
                                        }
                                    }

                                }
                            }
                        }

                        // Once any name was found, the model is reset and the page closes,
                        // whatever Success says. The first matching branch chooses the alert text.
                        // For example, DND names on both the student and teacher side give the
                        // combined DND text, and no invalid-number names appear in that alert.
                        if (StudentSb.Length > 0 || StudentSbPhone.Length > 0 || TeacherSB.Length > 0 || TeacherSBPhone.Length > 0)
                        {
                            // The reset clears the model's selections, lists and message in place
                            // before the alert is shown.
                            pageModel.SelectedIndex = -1;
                            pageModel.SelectedGroupName = null;
                            pageModel.Groups?.Clear();
                            pageModel.WrappedItems?.Clear();
                            pageModel.StudentItem?.Clear();
                            pageModel.EmpWrappedItems?.Clear();
                            pageModel.TeacherList?.Clear();
                            pageModel.Message = null;
                            pageModel.SelectedStudentName = null;
                            pageModel.SelectedTeacherName = null;
                            if (pageModel.GroupSelected != null)
                            {
                                pageModel.GroupSelected = null;
                            }
                            // Reached only when both DND builders have names; the second branch
                            // needs invalid-number names on both sides.
                            if (StudentSb.Length > 0 && TeacherSB.Length > 0)
                            {
                                var message = String.Format("Parent Phone numbers of following children are registered under TRAI DND registry.\n\n{0}\n\nPlease ask their parents to unsubscribe for Capture to continue recieving messages from you.", StudentSb) +
                                    string.Format("\n\nPhone numbers of following Teachers are registered under TRAI DND registry.\n\n{0}\n\nPlease ask them to unsubscribe for Capture to continue recieving messages from you.", TeacherSB);
                                await DisplayAlert("Success", message, AppResources.OkButton);
                            }
                            else if (StudentSbPhone.Length > 0 && TeacherSBPhone.Length > 0)
                            {
                                var message = string.Format("Parent Phone numbers of following children are invalid.\n\n{0}\n\nPlease ask their parents to update correct phone number to continue recieving messages from you.", StudentSbPhone) +
                                    string.Format("\n\nPhone numbers of following Teachers are invalid.\n\n{0}\n\nPlease ask them to update correct phone number to continue recieving messages from you.", TeacherSBPhone);
                                await DisplayAlert("Success", message, AppResources.OkButton);
                            }
                            else if (StudentSb.Length > 0 || StudentSbPhone.Length > 0)
                            {
                                // Reached when a student builder has names and neither combined
                                // case matched. For example, DND students plus invalid-number
                                // teachers land here, and only the student text is shown.
                                if (StudentSb.Length > 0 && StudentSbPhone.Length > 0)
                                {
                                    var message = String.Format("Parent Phone numbers of following children are registered under TRAI DND registry.\n\n{0}\n\nPlease ask their parents to unsubscribe for Capture to continue recieving messages from you.", StudentSb) +
                                                  string.Format("\n\nParent Phone numbers of following children are invalid.\n\n{0}\n\nPlease ask their parents to update correct phone number to continue recieving messages from you.", StudentSbPhone);
                                    await DisplayAlert("Success", message, AppResources.OkButton);
                                }
                                else if (StudentSb.Length > 0)
                                {
                                    var message = String.Format("Parent Phone numbers of following children are registered under TRAI DND registry.\n\n{0}\n\nPlease ask their parents to unsubscribe for Capture to continue recieving messages from you.", StudentSb);
                                    await DisplayAlert("Success", message, AppResources.OkButton);
                                }
                                else if (StudentSbPhone.Length > 0)
                                {
                                    var message = string.Format("Parent Phone numbers of following children are invalid.\n\n{0}\n\nPlease ask their parents to update correct phone number to continue recieving messages from you.", StudentSbPhone);
                                    await DisplayAlert("Success", message, AppResources.OkButton);
                                }
                            }
                            else if (TeacherSB.Length > 0 || TeacherSBPhone.Length > 0)
                            {
                                // Reached only when no student builder has names, so this alert
                                // lists teachers alone.
                                if (TeacherSB.Length > 0 && TeacherSBPhone.Length > 0)
                                {
                                    var message = string.Format("Phone numbers of following Teachers are registered under TRAI DND registry.\n\n{0}\n\nPlease ask them to unsubscribe for Capture to continue recieving messages from you.", TeacherSB) +
                                                  string.Format("\n\n Phone numbers of following Teachers are invalid.\n\n{0}\n\nPlease ask them to update correct phone number to continue recieving messages from you.", TeacherSBPhone);
                                    await DisplayAlert("Success", message, AppResources.OkButton);
                                }
                                else if (TeacherSB.Length > 0)
                                {
                                    var message = string.Format("Phone numbers of following Teachers are registered under TRAI DND registry.\n\n{0}\n\nPlease ask them to unsubscribe for Capture to continue recieving messages from you.", TeacherSB);
                                    await DisplayAlert("Success", message, AppResources.OkButton);
                                }
                                else if (TeacherSBPhone.Length > 0)
                                {
                                    var message = string.Format("Phone numbers of following Teachers are invalid.\n\n{0}\n\nPlease ask them to update correct phone number to continue recieving messages from you.", TeacherSBPhone);
                                    await DisplayAlert("Success", message, AppResources.OkButton);
                                }
                            }

                            // Drops the cached page for SmsPageModel and removes this page from
                            // the stack, then lets the model run OnNavigateAway.
                            this.RemovePageTypeFromCache<SmsPageModel>();
                            Navigation.RemovePage(this);
                            this.GetPageModel<SmsPageModel>().OnNavigateAway();
                        }
                        else
                        {
                            // Errors were returned but no Id matched a selected student or
                            // teacher, so the outcome rests on Success alone.
                            if (response.Success)
                            {
                                pageModel.SelectedIndex = -1;
                                pageModel.SelectedGroupName = null;
                                pageModel.Groups?.Clear();
                                pageModel.WrappedItems?.Clear();
                                pageModel.StudentItem?.Clear();
                                pageModel.EmpWrappedItems?.Clear();
                                pageModel.TeacherList?.Clear();
                                pageModel.Message = null;
                                pageModel.SelectedStudentName = null;
                                pageModel.SelectedTeacherName = null;
                                if (pageModel.GroupSelected != null)
                                {
                                    pageModel.GroupSelected = null;
                                }
                                await DisplayAlert("Success", "SMS Sent Succesfully..!", AppResources.OkButton);
                                this.RemovePageTypeFromCache<SmsPageModel>();
                                Navigation.RemovePage(this);
                                this.GetPageModel<SmsPageModel>().OnNavigateAway();
                            }
                            else
                            {
                                {
                                    // On failure, shows the service's message when it has one, and
                                    // otherwise a fixed retry text.
                                    if (response?.Message != null)
                                    {
                                        await DisplayAlert(AppResources.Attention, string.Format("{0} - \n\nDND: {1} , {2}", response.Message, StudentSb, TeacherSB), AppResources.OkButton);
                                    }
                                    else
                                    {
                                        await DisplayAlert(AppResources.Attention, "An error occurred while sending SMS. Please try again later.", AppResources.OkButton);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no errors at all, success takes the same reset, alert and close
                        // steps as above.
                        if (response.Success)
                        {
                            pageModel.SelectedIndex = -1;
                            pageModel.SelectedGroupName = null;
                            pageModel.Groups?.Clear();
                            pageModel.WrappedItems?.Clear();
                            pageModel.StudentItem?.Clear();
                            pageModel.EmpWrappedItems?.Clear();
                            pageModel.TeacherList?.Clear();
                            pageModel.Message = null;
                            pageModel.SelectedStudentName = null;
                            pageModel.SelectedTeacherName = null;
                            if (pageModel.GroupSelected != null)
                            {
                                pageModel.GroupSelected = null;
                            }
                            await DisplayAlert("Success", "SMS Sent Succesfully..!", AppResources.OkButton);
                            this.RemovePageTypeFromCache<SmsPageModel>();
                            Navigation.RemovePage(this);
                            this.GetPageModel<SmsPageModel>().OnNavigateAway();
                        }
                        else
                        {
                            if (response?.Message != null)
                            {
                                await DisplayAlert(AppResources.Attention, string.Format("{0} - \n\nDND: {1} , {2}", response.Message, StudentSb, TeacherSB), AppResources.OkButton);
                            }
                            else
                            {
                                await DisplayAlert(AppResources.Attention, "An error occurred while sending SMS. Please try again later.", AppResources.OkButton);
                            }
                        }
                    }

                }
                // Also reached after the two validation alerts, so Loading is cleared on every
                // path that does not throw.
                vm.Loading = false;
            }
            catch (Exception ex)
            {
                vm.Loading = false;
                await DisplayAlert(AppResources.Attention, ex.Message, AppResources.OkButton);
            }
        }

        /// <summary>
        /// Builds the student picker. Members come from App.State: every member summary for the
        /// group name "All", otherwise MembersByGroup for the selected group's Id. When that gives
        /// nothing, org data is reloaded once and the lookup repeated. If the result is still empty
        /// and the device is online, the user is offered navigation to ReportsPageModel. The picker
        /// list is made visible even when it is empty, but the toolbar is swapped only when members
        /// were found.
        /// </summary>
        async Task InitializeMultiSelect()
        {
            try
            {
                var members = new List<MemberSummary>();
                var sms = this.GetPageModel();
                // Stays the empty Guid for the "All" group.
                Guid groupId = new Guid();
                // The name must equal "All" exactly, case included.
                if (sms.SelectedGroupName == "All")
                {
                    members = App.State.MemberSummaries.ToList();
                }
                else if (sms.GroupSelected != null)
                {
                    groupId = sms.GroupSelected.Id;
                    // A group Id with no entry gives null, which the next check treats like an
                    // empty list.
                    members = App.State.MembersByGroup.Keys.Contains(groupId) ? App.State.MembersByGroup[groupId] : null;
                }
                if (members == null || members.Count == 0)
                {
                    await DataUtils.LoadOrgData();
                    // Repeats the first lookup against the reloaded state. When the name is not
                    // "All" and no group object is set, groupId is still the empty Guid and that
                    // key is looked up.
                    members = sms.SelectedGroupName == "All" ? App.State.MemberSummaries.ToList() : (App.State.MembersByGroup.Keys.Contains(groupId) ? App.State.MembersByGroup[groupId] : null);
                    if (members == null || members.Count == 0)
                    {
                        // Offline, nothing is asked and the empty picker still opens.
                        if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                        {
                            bool answer = false;
                            answer = await DisplayAlert(AppResources.NoMembers, AppResources.NoMembersBody, AppResources.YesButton, AppResources.NoButton);
                            if (answer)
                            {
                                await this.GetPageModel().Navigate(new ReportsPageModel("#email", false), false);
                            }
                        }
                    }

                }
                if (members != null && members.Any())
                {
                    // Each wrapper starts selected when StudentItem already holds a member with
                    // the same Id, so reopening the picker shows earlier choices. WrappedItems is
                    // replaced by a new list on each call.
                    sms.WrappedItems = members.Select(item => new WrappedSelection<MemberSummary>
                    {
                        Item = item,
                        IsSelected = sms.StudentItem != null && sms.StudentItem.Any(x => x.Id == item.Id)

                    }).ToList();
                    foreach (var item in sms.WrappedItems)
                    {
                        // Keeps StudentItem in step with each row: selecting a row adds its member
                        // through AddMember, and deselecting deletes it by Id. The Contains checks
                        // skip adding a member already present and deleting one that is absent.
                        // The list is created before the property name is checked, so a change to
                        // any property of a row creates it.
                        item.PropertyChanged += (o, e) =>
                        {
                            if (sms.StudentItem == null)
                            {
                                sms.StudentItem = new List<MemberSummary>();
                            }
                            var changed = (WrappedSelection<MemberSummary>)o;
                            if (e.PropertyName != "IsSelected") return;
                            if (changed.IsSelected)
                            {
                                if (sms.StudentItem == null) return;
                                if (sms.StudentItem.Contains(changed.Item)) return;
                                sms.AddMember(changed.Item);
                            }
                            else
                            {
                                if (sms.StudentItem == null) return;
                                if (!sms.StudentItem.Contains(changed.Item)) return;
                                sms.DeleteMember(changed.Item.Id);
                            }
                        };
                    }
                    MembersList.ItemsSource = sms.WrappedItems;
                    MembersList.ItemTemplate = new DataTemplate(() => new WrappedItemSelectionTemplate("Item.FullName"));
                    // Removing the handler before adding it keeps exactly one ToggleSelected
                    // subscription when the picker is opened again.
                    MembersList.ItemSelected -= ToggleSelected<MemberSummary>;
                    MembersList.ItemSelected += ToggleSelected<MemberSummary>;
                    MembersList.HorizontalOptions = LayoutOptions.FillAndExpand;
                    // The toolbar becomes Done, All and None in that order, and Send is gone until
                    // Done rebuilds it. After Clear, each text check finds nothing, so all three
                    // are added.
                    ToolbarItems.Clear();
                    ToolbarItem saveButtonToolBarItem = new ToolbarItem(AppResources.All, null, SelectAll, ToolbarItemOrder.Primary);
                    if (!ToolbarItems.Any(x => x.Text == AppResources.Done))
                    {
                        ToolbarItems.Add(new ToolbarItem(AppResources.Done, null, async () =>
                            await OnDoneClicked(), ToolbarItemOrder.Primary));
                    }

                    if (!ToolbarItems.Any(x => x.Text == AppResources.All))
                    {
                        ToolbarItems.Add(saveButtonToolBarItem);
                    }

                    if (!ToolbarItems.Any(x => x.Text == AppResources.None))
                    {
                        ToolbarItems.Add(new ToolbarItem(AppResources.None, null, SelectNone, ToolbarItemOrder.Primary));
                    }
                }
                // Runs whether or not members were found. With none found, the compose grid is
                // hidden while the toolbar still shows Send.
                MembersList.IsVisible = true;
                EmployeeList.IsVisible = false;
                sms.smsGrid = false;
                NavigationPage.SetHasBackButton(this, false);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Builds the employee picker in the same way as the student picker, but from
        /// App.State.Employees, with no group filter, and with TeacherList as the selection store.
        /// An empty state triggers one org data reload and, if the device is online, the same offer
        /// to open ReportsPageModel.
        /// </summary>
        async Task InitializeMultiSelectEmployee()
        {
            try
            {
                var sms = this.GetPageModel();
                var employees = App.State.Employees.GetState();
                if (employees == null || employees.Count == 0)
                {
                    await DataUtils.LoadOrgData();
                    employees = App.State.Employees.GetState();
                    if (employees == null || employees.Count == 0)
                    {
                        if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                        {
                            bool answer = false;
                            answer = await DisplayAlert(AppResources.NoMembers, AppResources.NoMembersBody, AppResources.YesButton, AppResources.NoButton);
                            if (answer)
                            {
                                await this.GetPageModel().Navigate(new ReportsPageModel("#email", false), false);
                            }
                        }
                    }

                }
                if (employees != null && employees.Count > 0)
                {
                    // Rows start selected when TeacherList already holds an employee with the same
                    // Id.
                    sms.EmpWrappedItems = employees.Select(item => new WrappedSelection<EmployeeSummary>
                    {
                        Item = item,
                        IsSelected = sms.TeacherList != null && sms.TeacherList.Any(x => x.Id == item.Id)

                    }).ToList();
                    foreach (var item in sms.EmpWrappedItems)
                    {
                        // Keeps TeacherList in step with each row through AddEmployee and
                        // DeleteEmployee. The Contains checks skip an add of an employee already
                        // present and a delete of one that is absent.
                        item.PropertyChanged += (o, e) =>
                        {
                            if (sms.TeacherList == null)
                            {
                                sms.TeacherList = new List<EmployeeSummary>();
                            }
                            var changed = (WrappedSelection<EmployeeSummary>)o;
                            if (e.PropertyName != "IsSelected") return;
                            if (changed.IsSelected)
                            {
                                if (sms.TeacherList == null) return;
                                if (sms.TeacherList.Contains(changed.Item)) return;
                                sms.AddEmployee(changed.Item);
                            }
                            else
                            {
                                if (sms.TeacherList == null) return;
                                if (!sms.TeacherList.Contains(changed.Item)) return;
                                sms.DeleteEmployee(changed.Item.Id);
                            }
                        };
                    }
                    // Rows bind to Item.DisplayName, the same name used in the send alerts for
                    // teachers.
                    EmployeeList.ItemsSource = sms.EmpWrappedItems;
                    EmployeeList.ItemTemplate = new DataTemplate(() => new WrappedItemSelectionTemplate("Item.DisplayName"));
                    // Removing the handler before adding it keeps a single ToggleSelected
                    // subscription across reopenings.
                    EmployeeList.ItemSelected -= ToggleSelected<EmployeeSummary>;
                    EmployeeList.ItemSelected += ToggleSelected<EmployeeSummary>;
                    EmployeeList.HorizontalOptions = LayoutOptions.FillAndExpand;
                    ToolbarItems.Clear();
                    ToolbarItem saveButtonToolBarItem = new ToolbarItem(AppResources.All, null, SelectAllEmp, ToolbarItemOrder.Primary);
                    if (!ToolbarItems.Any(x => x.Text == AppResources.Done))
                    {
                        ToolbarItems.Add(new ToolbarItem(AppResources.Done, null, async () =>
                            await OnDoneClicked(), ToolbarItemOrder.Primary));
                    }

                    if (!ToolbarItems.Any(x => x.Text == AppResources.All))
                    {
                        ToolbarItems.Add(saveButtonToolBarItem);
                    }

                    if (!ToolbarItems.Any(x => x.Text == AppResources.None))
                    {
                        ToolbarItems.Add(new ToolbarItem(AppResources.None, null, SelectNoneEmp, ToolbarItemOrder.Primary));
                    }
                }
                // The employee list becomes visible even when no employees were found.
                MembersList.IsVisible = false;
                EmployeeList.IsVisible = true;
                sms.smsGrid = false;
                NavigationPage.SetHasBackButton(this, false);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Handles the hardware back button. It clears the toolbar, asks the model to discard draft
        /// state when there is some, drops the cached page and removes this page. Returning true
        /// tells Xamarin.Forms the press is handled, so the default pop does not also run. This
        /// path does not call OnNavigateAway.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            ToolbarItems.Clear();
            CheckBeforeNavigatingAway();
            this.RemovePageTypeFromCache<SmsPageModel>();
            Navigation.RemovePage(this);
            return true;
        }

        /// <summary>
        /// A draft counts as present when SelectedGroupName, WrappedItems or StudentItem is
        /// non-null. Employee selections alone are not checked. DiscardTexting runs in a callback
        /// queued on the main thread and is awaited there, not by OnBackButtonPressed.
        /// </summary>
        void CheckBeforeNavigatingAway()
        {
            var vm = this.GetPageModel();

            if (vm.SelectedGroupName != null || vm.WrappedItems != null || vm.StudentItem != null)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await this.GetPageModel().DiscardTexting();
                });
            }
        }
    }
}
