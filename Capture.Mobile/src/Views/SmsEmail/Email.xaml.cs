/*
 * Runs the email compose page. The user picks a group, opens a multi-select list of members
 * (WrapType "M") or employees (WrapType "E"), adds file attachments, and sends the message through
 * SmsEmailService. All state lives on the EmailModel page model: StudentItem and TeacherList hold
 * the chosen recipients, WrappedItems and EmpWrappedItems back the two ListViews, and emailGrid
 * switches the compose form on and off. Opening a selection list swaps the toolbar for
 * Done/All/None and hides the back button, and OnDoneClicked puts Send back and writes a count
 * such as "(3)" into the summary field. After a successful send, or on a back press, the cached
 * page model is evicted and the page is removed.
 */
using System;
using System.ComponentModel;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using System.Collections.Generic;
using Plugin.Connectivity;
using SkiaSharp;
using FFImageLoading.Svg.Forms;
using Capture.Mobile.Services;
using Capture.Common.Models;
using System.Collections.ObjectModel;
using Plugin.FilePicker;
using Capture.Common.Controls;
using Capture.Mobile.Common;
using Capture.Mobile.Resx;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.Services.LocalModels;
using Capture.Mobile.Extensions;
using Xamvvm;

namespace Capture.Mobile.Views.SmsEmail
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Email : CaptureBasePage<EmailModel>
    {
        public Email()
        {
            InitializeComponent();
            // Both selection lists start hidden, so only the compose form shows until a Tag
            // command opens one of them.
            membersList.IsVisible = false;
            employeeList.IsVisible = false;
            // The upload handler is attached once per page instance here, not in OnAppearing, so
            // returning to the page does not add a second handler.
            btnfile.Clicked += async (s, e) => await OnUpload_Clicked();
        }
        protected override void OnAppearing()
        {
            // ModelReady is subscribed before the model's Init starts; the rest runs on the main
            // thread because it touches toolbar items.
            this.GetPageModel<EmailModel>().ModelReady += Vm_ModelReady;
            Device.BeginInvokeOnMainThread(() =>
            {
                // The model is fetched again inside the queued action because the action runs
                // after OnAppearing has returned.
                var model = this.GetPageModel<EmailModel>();
                var sendButtonToolBarItem = new ToolbarItem(AppResources.Send, null, async () => await SendEmail(), order: ToolbarItemOrder.Primary);

                // OnAppearing can run each time the page is shown, and it shares the toolbar with
                // Vm_ModelReady. Matching on Text means only the first of them adds a Send item.
                if (ToolbarItems.All(x => x.Text != sendButtonToolBarItem.Text))
                    ToolbarItems.Add(sendButtonToolBarItem);

                // WrapType is set before the guard so OnDoneClicked later knows which summary to
                // update. The guard blocks when there is neither a group name nor a GroupSelected,
                // and also whenever SelectedIndex is -1. For example, a stale name with index -1
                // still shows the selectGroup alert.
                model.TagMembers = new Command(async () =>
                {
                    model.WrapType = "M";
                    if ((String.IsNullOrEmpty(model.SelectedGroupName) && model.GroupSelected == null) || model.SelectedIndex == -1)
                    {
                        await DisplayAlert(AppResources.Attention, AppResources.selectGroup, AppResources.OkButton);
                        return;
                    }
                    else
                        await InitializeMultiSelect();
                });
            });


            base.OnAppearing();
        }

        /// <summary>
        /// Raised by the model through ModelReady, so it is async void like any event handler. It
        /// warns when there are no groups and shows the attachments area only if the model already
        /// holds attachments. It also rebuilds the Send item and both Tag commands, and the
        /// TagMembers command set here replaces the one assigned in OnAppearing.
        /// </summary>
        private async void Vm_ModelReady(object sender, bool e)
        {
            var mail = this.GetPageModel<EmailModel>();

            // The NoGroups alert is shown only when GroupNames is null or has no entries.
            if (mail.GroupNames != null && mail.GroupNames.Count > 0)
            {
            }
            else
            {
                await DisplayAlert(AppResources.NoGroups, AppResources.NoGroupsBody, AppResources.OkButton);
            }


            // Visibility is reset to hidden first and turned on only when at least one attachment
            // exists. btndelete_Clicked and OnUpload_Clicked use the same pattern.
            Attachments.IsVisible = false;
            if (mail.Attachments != null && mail.Attachments.Any())
            {

                Attachments.IsVisible = true;
            }
            // The same text check as in OnAppearing, so whichever of the two runs second finds
            // Send already present and adds nothing.
            var sendButtonToolBarItem = new ToolbarItem(AppResources.Send, null, async () => await SendEmail(), order: ToolbarItemOrder.Primary);

            if (ToolbarItems.All(x => x.Text != sendButtonToolBarItem.Text))
                ToolbarItems.Add(sendButtonToolBarItem);

            mail.TagMembers = new Command(async () =>
            {
                mail.WrapType = "M";
                if ((String.IsNullOrEmpty(mail.SelectedGroupName) && mail.GroupSelected == null) || mail.SelectedIndex == -1)
                {
                    await DisplayAlert(AppResources.Attention, AppResources.selectGroup, AppResources.OkButton);
                    return;
                }
                else
                    await InitializeMultiSelect();
            });

            // WrapType "E" makes OnDoneClicked update SelectedTeacherName instead of
            // SelectedStudentName. When the guard passes, the employee list is built and shown.
            mail.TagEmployees = new Command(async () =>
            {
                mail.WrapType = "E";
                if ((mail.SelectedGroupName == null && mail.SelectedGroupName == "" && mail.GroupSelected == null) || mail.SelectedIndex == -1)
                {
                    await DisplayAlert(AppResources.Attention, AppResources.selectGroup, AppResources.OkButton);
                    return;
                }
                else
                    await InitializeMultiSelectEmployee();
            });
        }


        /// <summary>
        /// Leaves a selection list and returns to the compose form. It hides both lists, sets
        /// emailGrid to true, re-enables the back button and swaps Done/All/None back to Send. It
        /// then writes the recipient count for the list that was open.
        /// </summary>
        private async Task OnDoneClicked()
        {
            // The page is not touched until _completedTask has finished.
            await _completedTask;

            var pageModel = this.GetPageModel<EmailModel>();
            membersList.IsVisible = false;
            employeeList.IsVisible = false;
            pageModel.emailGrid = true;
            // After Clear the toolbar is empty, so the All check below is always true and Send is
            // always added.
            ToolbarItems.Clear();

            NavigationPage.SetHasBackButton(this, true);
            var sendButtonToolBarItem = new ToolbarItem(AppResources.Send, null, async () => await SendEmail(), order: ToolbarItemOrder.Primary);

            if (ToolbarItems.All(x => x.Text != sendButtonToolBarItem.Text))
                ToolbarItems.Add(sendButtonToolBarItem);

            // Example: with three members in StudentItem, SelectedStudentName becomes "(3)". With
            // none, or a null list, it becomes "" and the method returns.
            if (pageModel.WrapType == "M")
            {
                if (pageModel.StudentItem != null && pageModel.StudentItem.Count > 0)
                    pageModel.SelectedStudentName = "(" + pageModel.StudentItem.Count.ToString() + ")";
                else
                {
                    pageModel.SelectedStudentName = "";
                    return;
                }
            }
            else if (pageModel.WrapType == "E")
            {
                // Same rule for employees: two entries in TeacherList give "(2)", and an empty or
                // null list gives "".
                if (pageModel.TeacherList != null && pageModel.TeacherList.Count > 0)
                    pageModel.SelectedTeacherName = "(" + pageModel.TeacherList.Count.ToString() + ")";
                else
                    pageModel.SelectedTeacherName = "";
                return;
            }
        }
        /// <summary>
        /// Lets the user pick one file and stores it as an Attachment (file name plus raw bytes) on
        /// the model. PickFile returns null when nothing is chosen, and then nothing changes. Any
        /// exception during picking or reading shows a generic alert instead of reaching the
        /// caller.
        /// </summary>
        private async Task OnUpload_Clicked()
        {
            var mail = this.GetPageModel<EmailModel>();
            try
            {
                var file = await CrossFilePicker.Current.PickFile();

                if (file != null)
                {
                    // DataArray holds the whole file in memory, and those bytes are later sent
                    // as-is with the email.
                    byte[] imageAsBytes = file.DataArray;
                    Attachment document = new Attachment()
                    {
                        FileName = file.FileName,
                        Value = imageAsBytes,
                    };

                    // The collection is created on the first attachment, so Attachments stays null
                    // until a file has actually been picked.
                    if (mail.Attachments == null)
                    {
                        mail.Attachments = new ObservableCollection<Attachment>();
                        mail.Attachments.Add(document);
                    }
                    else
                    {
                        mail.Attachments.Add(document);
                    }
                    // The list is never empty after an add, so the attachments area always ends up
                    // visible on this path.
                    Attachments.IsVisible = false;
                    if (mail.Attachments.Any())
                    {

                        Attachments.IsVisible = true;
                    }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert(AppResources.Attention, "An error occurred while attaching document. Please try again later.", AppResources.OkButton);
            }
        }
        /// <summary>
        /// The attachment to remove travels in the button's CommandParameter. The model deletes it,
        /// and the attachments area is hidden once none are left.
        /// </summary>
        private async void btndelete_Clicked(object sender, EventArgs e)
        {
            await _completedTask;
            var pageModel = this.GetPageModel<EmailModel>();
            var btn = (Button)sender;
            pageModel.ExecuteOnDeleteAttachment((Attachment)btn.CommandParameter);
            Attachments.IsVisible = false;
            if (pageModel.Attachments.Any())
            {

                Attachments.IsVisible = true;
            }
        }

        /// <summary>
        /// Sends the email. It sets Loading, validates the inputs, collects the recipient IDs and
        /// attachment bytes, and builds a SendEmailRequest for SmsEmailService. It then treats the
        /// response as a success, a server message or a generic failure. Every path out of the
        /// method, including the catch, sets Loading back to false.
        /// </summary>
        private async Task SendEmail()
        {
            var pageModel = this.GetPageModel<EmailModel>();

            try
            {
                pageModel.Loading = true;
                // A send needs a group index, at least one entry in StudentItem, and a non-empty
                // Body and Subject. Employees alone do not pass. For example, Subject "Hi" and a
                // body with only teachers chosen still shows the FieldsRequired alert.
                if ((pageModel.SelectedIndex == -1) || (pageModel.StudentItem == null) || (!pageModel.StudentItem.Any()) || pageModel.Body == null || pageModel.Body?.Length == 0
                    || pageModel.Subject == null || pageModel.Subject?.Length == 0)
                {
                    await DisplayAlert(AppResources.Required, AppResources.FieldsRequired, AppResources.OkButton);
                    pageModel.Loading = false;
                    return;
                }
                else if (!pageModel.StudentItem.Any())
                {
                    await DisplayAlert(AppResources.Required, AppResources.PleaseSelectStudentsTeachers, AppResources.OkButton);
                    pageModel.Loading = false;
                    return;
                }

                // AllStudents and AllTeachers are always false here, so recipients go only as
                // explicit ID lists.
                EmailMessage sendEmail = new EmailMessage();
                sendEmail.AllStudents = false;
                sendEmail.AllTeachers = false;
                List<Guid> members = new List<Guid>();
                List<Guid> empMembers = new List<Guid>();

                if (pageModel.StudentItem != null && pageModel.StudentItem.Any())
                {
                    foreach (var student in pageModel.StudentItem)
                    {
                        // A member whose ForeName lowercases to "all" ("All", "ALL") is left out
                        // of Members. A null ForeName would throw here, and the outer catch would
                        // show the exception message.
                        if (student.ForeName.ToLower() != "all")
                            members.Add(student.Id);
                    }
                }
                sendEmail.Members = members;
                // Teachers is null when TeacherList is null. Otherwise it is the employee IDs in
                // list order.
                sendEmail.Teachers = pageModel.TeacherList?.Select(x => x.Id).ToList();
                // Groups gets empMembers, which nothing in this method fills, so it is sent as an
                // empty list.
                sendEmail.Groups = empMembers;

                sendEmail.Subject = pageModel.Subject;
                // upload is assigned only when Attachments exists, and then holds each
                // attachment's bytes in collection order.
                List<byte[]> ss = new List<byte[]>();
                if (pageModel.Attachments != null)
                {
                    foreach (var item in pageModel.Attachments)
                    {
                        ss.Add(item.Value);
                    }
                    sendEmail.upload = ss;
                }

                sendEmail.Message = pageModel.Body;

                // The HttpClient and the multipart content are both disposed when their using
                // blocks end, after the service call returns.
                using (var httpClient = new HttpClient())
                {

                    using (var content = new MultipartFormDataContent())
                    {
                        // Lists are flattened with ", " (two member IDs become "id1, id2"), and
                        // booleans become "False" through ToString.
                        var additionalData = new[]
                        {
                            new KeyValuePair<string, string>("AllTeachers", sendEmail.AllTeachers.ToString()),
                            new KeyValuePair<string, string>("AllStudents", sendEmail.AllStudents.ToString()),
                            new KeyValuePair<string, string>("Members", string.Join(", ", sendEmail.Members)),
                            new KeyValuePair<string, string>("Groups", string.Join(", ", sendEmail.Groups)),
                            new KeyValuePair<string, string>("Subject", sendEmail.Subject),
                            new KeyValuePair<string, string>("Message", sendEmail.Message),

                }.ToList();
                        // This request object, not the multipart content, is what the
                        // SmsEmailService call below receives.
                        var request = new SendEmailRequest
                        {
                            Message = sendEmail.Message,
                            Subject = sendEmail.Subject,
                            AllStudents = sendEmail.AllStudents,
                            AllTeachers = sendEmail.AllTeachers,
                            Teachers = sendEmail.Teachers,
                            upload = sendEmail.upload,
                            Groups = sendEmail.Groups,
                            Members = sendEmail.Members
                        };
                        // Each key becomes the form field name of a StringContent part.
                        foreach (var keyValuePair in additionalData)
                            content.Add(new StringContent(keyValuePair.Value), keyValuePair.Key);

                        // The first attachment gets the disposition value "UploadAttachment" and
                        // each later one appends its index. Three files give "UploadAttachment",
                        // "UploadAttachment1" and "UploadAttachment2", because i is incremented
                        // after each part.
                        int i = 0;
                        if (pageModel.Attachments != null)
                        {
                            foreach (var attachment in pageModel.Attachments)
                            {
                                if (i == 0)
                                {
                                    var mediaContent = new ByteArrayContent(attachment.Value);
                                    mediaContent.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("UploadAttachment")
                                    {
                                        FileName = attachment.FileName
                                    };
                                    content.Add(mediaContent);
                                }
                                else
                                {
                                    var mediaContent = new ByteArrayContent(attachment.Value);
                                    mediaContent.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("UploadAttachment" + i)
                                    {
                                        FileName = attachment.FileName
                                    };
                                    content.Add(mediaContent);
                                }
                                i++;
                            }
                        }
                        // The call is treated as successful only when the response Message exactly
                        // equals the success text also shown in the alert below.
                        var response = await new SmsEmailService().SendEmail(request);
                        if (response != null && response.Message == "Email sent successfully..!")
                        {
                            // On success the draft is wiped so a reused model starts blank: the
                            // group name, subject, body, both summaries, all selection lists, the
                            // group index (-1) and GroupSelected.
                            pageModel.SelectedGroupName = null;
                            pageModel.Subject = null;
                            pageModel.SelectedStudentName = null;
                            pageModel.SelectedTeacherName = null;
                            pageModel.Body = null;
                            pageModel.Groups?.Clear();
                            pageModel.WrappedItems?.Clear();
                            pageModel.StudentItem?.Clear();
                            pageModel.EmpWrappedItems?.Clear();
                            pageModel.TeacherList?.Clear();
                            pageModel.SelectedIndex = -1;
                            if (pageModel.GroupSelected != null)
                                pageModel.GroupSelected = null;
                            pageModel.Loading = false;
                            await DisplayAlert("Success", "Email sent successfully..!", AppResources.OkButton);
                            // After the alert is dismissed, the page-model cache entry is dropped
                            // and the page is removed, so the next visit to this page type does
                            // not reuse this instance. Only after that is OnNavigateAway called.
                            this.RemovePageTypeFromCache<EmailModel>();
                            Navigation.RemovePage(this);
                            this.GetPageModel<EmailModel>().OnNavigateAway();
                        }
                        else if (response?.Message != null)
                        {
                            pageModel.Loading = false;
                            await DisplayAlert(AppResources.Attention, response.Message, AppResources.OkButton);
                        }
                        else
                        {
                            pageModel.Loading = false;
                            await DisplayAlert(AppResources.Attention, "An error occurred while sending Mail. Please try again later.\n" + response?.Message, AppResources.OkButton);
                        }
                    }
                }
            }
            catch (Exception ec)
            {
                // Any exception in building or sending, including one from the service call,
                // clears Loading and shows the exception's own message.
                pageModel.Loading = false;
                await DisplayAlert(AppResources.Attention, ec.Message, AppResources.OkButton);
            }
        }
        /// <summary>
        /// Marks every unselected member row as selected. Setting IsSelected also fires the
        /// PropertyChanged handler attached in InitializeMultiSelect, which adds the member unless
        /// StudentItem already contains it, and AddMember is then called directly as well.
        /// </summary>
        private void SelectAll()
        {
            var pageModel = this.GetPageModel<EmailModel>();
            foreach (var item in pageModel.WrappedItems.Where(x => !x.IsSelected))
            {

                item.IsSelected = true;
                pageModel.AddMember(item.Item);
            }
        }

        /// <summary>
        /// Mirror of SelectAll: each selected row is cleared, and the member is removed both
        /// through the PropertyChanged handler and through the direct DeleteMember call.
        /// </summary>
        private void SelectNone()
        {
            var pageModel = this.GetPageModel<EmailModel>();
            foreach (var item in pageModel.WrappedItems.Where(x => x.IsSelected))
            {

                item.IsSelected = false;
                pageModel.DeleteMember(item.Item.Id);
            }
        }
        /// <summary>
        /// Builds and shows the member selection list for the chosen group. "All" uses every
        /// MemberSummary and a picked group uses its MembersByGroup entry. If that yields nothing,
        /// org data is reloaded once, and if it is still empty while online, the user is offered
        /// the reports page. Rows are pre-checked from StudentItem, and the toolbar becomes
        /// Done/All/None.
        /// </summary>
        private async Task InitializeMultiSelect()
        {
            try
            {
                List<MemberSummary> members = new List<MemberSummary>();
                var pageModel = this.GetPageModel<EmailModel>();
                // groupId stays Guid.Empty unless a group object was picked, and the retry lookup
                // after a reload uses the same value.
                var groupId = default(Guid);
                if (pageModel.SelectedGroupName == "All")
                {
                    members = App.State.MemberSummaries.ToList();
                }
                else if (pageModel.GroupSelected != null)
                {
                    groupId = pageModel.GroupSelected.Id;
                    // A group with no MembersByGroup key yields null, which the next check treats
                    // the same as an empty list.
                    members = App.State.MembersByGroup.Keys.Contains(groupId) ? App.State.MembersByGroup[groupId] : null;
                }
                if (members == null || members.Count == 0)
                {
                    await DataUtils.LoadOrgData();
                    // After a reload the same lookup runs again.
                    members = pageModel.SelectedGroupName == "All" ? App.State.MemberSummaries.ToList() : (App.State.MembersByGroup.Keys.Contains(groupId) ? App.State.MembersByGroup[groupId] : null);
                    if (members == null || members.Count == 0)
                    {
                        // Offline there is no prompt, and the list below still opens, just empty.
                        if (CrossConnectivity.Current.IsConnected)
                        {
                            if (await DisplayAlert(AppResources.NoMembers, AppResources.NoMembersBody, AppResources.YesButton, AppResources.NoButton))
                            {
                                await this.GetPageModel<EmailModel>().Navigate<ReportsPageModel>(new ReportsPageModel("#email", false), false);
                            }
                        }
                    }
                }
                if (members != null && members.Any())
                {

                    // Rows are pre-checked by Id match against StudentItem, so reopening the list
                    // shows earlier choices. The PropertyChanged handler below uses Contains
                    // instead of an Id comparison.
                    pageModel.WrappedItems = members.Select(item => new WrappedSelection<MemberSummary>
                    {
                        Item = item,
                        IsSelected = pageModel.StudentItem != null && pageModel.StudentItem.Any(x => x.Id == item.Id)
                    }).ToList();

                    foreach (var memberItem in pageModel.WrappedItems)
                    {
                        // Keeps StudentItem in step with each row's checkbox. StudentItem is
                        // created on first use, and the Contains checks stop a member from being
                        // added twice or removed when absent.
                        memberItem.PropertyChanged += (o, e) =>
                        {
                            if (pageModel.StudentItem == null) pageModel.StudentItem = new List<MemberSummary>();

                            var item = (WrappedSelection<MemberSummary>)o;
                            switch (e.PropertyName)
                            {
                                case nameof(WrappedSelection<MemberSummary>.IsSelected):
                                    if (item.IsSelected)
                                    {
                                        if (pageModel.StudentItem == null || pageModel.StudentItem.Contains(item.Item))
                                            return;
                                        pageModel.AddMember(item.Item);
                                    }
                                    else
                                    {
                                        if (pageModel.StudentItem == null || !pageModel.StudentItem.Contains(item.Item))
                                            return;
                                        pageModel.DeleteMember(item.Item.Id);
                                    }
                                    break;
                            }
                        };
                    }
                 


                    membersList.ItemsSource = pageModel.WrappedItems;
                    // Rows show the member's FullName through the Item wrapper path.
                    membersList.ItemTemplate = new DataTemplate(() => new Controls.WrappedItemSelectionTemplate("Item.FullName"));
                    // The handler is detached before attaching, so opening the list again keeps
                    // a single ItemSelected handler on the ListView.
                    membersList.ItemSelected -= ToggleSelected<MemberSummary>;
                    membersList.ItemSelected += ToggleSelected<MemberSummary>;
                    membersList.HorizontalOptions = LayoutOptions.FillAndExpand;
                    // Clearing removes Send, so each Any check below finds nothing and Done, All
                    // and None are all added.
                    this.ToolbarItems.Clear();
                    var AllButton = new ToolbarItem(AppResources.All, null, SelectAll, order: ToolbarItemOrder.Primary);
                    if (!ToolbarItems.Any(x => x.Text == AppResources.Done))
                        this.ToolbarItems.Add(new ToolbarItem(AppResources.Done, null, async () => await OnDoneClicked(), order: ToolbarItemOrder.Primary));
                    if (!ToolbarItems.Any(x => x.Text == AppResources.All))
                        this.ToolbarItems.Add(AllButton);
                    if (!ToolbarItems.Any(x => x.Text == AppResources.None))
                        this.ToolbarItems.Add(new ToolbarItem(AppResources.None, null, SelectNone, order: ToolbarItemOrder.Primary));
                }
                // The list is shown even when there are no members. The compose grid and back
                // button are hidden, so the user leaves through Done, which restores them.
                membersList.IsVisible = true;
                employeeList.IsVisible = false;
                pageModel.emailGrid = false;
                Xamarin.Forms.NavigationPage.SetHasBackButton(this, false);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Employee version of InitializeMultiSelect. It reads App.State.Employees, takes the same
        /// reload-then-prompt path when empty, pre-checks rows from TeacherList, and keeps
        /// TeacherList in step through AddEmployee and DeleteEmployee.
        /// </summary>
        private async Task InitializeMultiSelectEmployee()
        {
            try
            {
                var pageModel = this.GetPageModel<EmailModel>();

                var employees = App.State.Employees.GetState();
                if (employees.Count == 0)
                {
                    await DataUtils.LoadOrgData();
                    employees = App.State.Employees.GetState();
                    if (employees.Count == 0)
                    {
                        if (CrossConnectivity.Current.IsConnected)
                        {
                            if (await DisplayAlert(AppResources.NoMembers, AppResources.NoMembersBody, AppResources.YesButton, AppResources.NoButton))
                            {
                                await this.GetPageModel<EmailModel>().Navigate<ReportsPageModel>(new ReportsPageModel("#email", false), false);
                            }
                        }
                    }
                }
                if (employees.Count > 0)
                {
                    // Pre-checked by Id match against TeacherList, so earlier employee choices
                    // reappear when the list is reopened.
                    pageModel.EmpWrappedItems = employees.Select(item => new WrappedSelection<EmployeeSummary>
                    {
                        Item = item,
                        IsSelected = pageModel.TeacherList != null && pageModel.TeacherList.Any(x => x.Id == item.Id)
                    }).ToList();

                    foreach (var memberItem in pageModel.EmpWrappedItems)
                    {
                        // TeacherList is created on first use, and the Contains checks stop
                        // duplicate adds and removal of an employee that is not present.
                        memberItem.PropertyChanged += (o, e) =>
                        {
                            if (pageModel.TeacherList == null) pageModel.TeacherList = new List<EmployeeSummary>();

                            var item = (WrappedSelection<EmployeeSummary>)o;
                            switch (e.PropertyName)
                            {
                                case nameof(WrappedSelection<EmployeeSummary>.IsSelected):
                                    if (item.IsSelected)
                                    {
                                        if (pageModel.TeacherList == null || pageModel.TeacherList.Contains(item.Item))
                                            return;
                                        pageModel.AddEmployee(item.Item);
                                    }
                                    else
                                    {
                                        if (pageModel.TeacherList == null || !pageModel.TeacherList.Contains(item.Item))
                                            return;
                                        pageModel.DeleteEmployee(item.Item.Id);
                                    }
                                    break;
                            }
                        };
                    }
                  
                    employeeList.ItemsSource = pageModel.EmpWrappedItems;
                    // Employee rows bind to DisplayName, whereas member rows bind to FullName.
                    employeeList.ItemTemplate = new DataTemplate(() => new Controls.WrappedItemSelectionTemplate("Item.DisplayName"));
                    // As with the member list, detaching first leaves exactly one ToggleSelected
                    // handler after repeated opens.
                    employeeList.ItemSelected -= ToggleSelected<EmployeeSummary>;
                    employeeList.ItemSelected += ToggleSelected<EmployeeSummary>;
                    employeeList.HorizontalOptions = LayoutOptions.FillAndExpand;
                    this.ToolbarItems.Clear();
                    var AllButton = new ToolbarItem(AppResources.All, null, SelectAllEmp, order: ToolbarItemOrder.Primary);
                    if (!ToolbarItems.Any(x => x.Text == AppResources.Done))
                        this.ToolbarItems.Add(new ToolbarItem(AppResources.Done, null, async () => await OnDoneClicked(), order: ToolbarItemOrder.Primary));
                    if (!ToolbarItems.Any(x => x.Text == AppResources.All))
                        this.ToolbarItems.Add(AllButton);
                    if (!ToolbarItems.Any(x => x.Text == AppResources.None))
                        this.ToolbarItems.Add(new ToolbarItem(AppResources.None, null, SelectNoneEmp, order: ToolbarItemOrder.Primary));
                }
                // The employee list replaces the member list, and the back button is hidden until
                // Done is tapped.
                membersList.IsVisible = false;
                employeeList.IsVisible = true;
                pageModel.emailGrid = false;
                Xamarin.Forms.NavigationPage.SetHasBackButton(this, false);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Selects every unselected employee row. The PropertyChanged handler adds the employee if
        /// absent, and AddEmployee is then called directly.
        /// </summary>
        private void SelectAllEmp()
        {
            var pageModel = this.GetPageModel<EmailModel>();

            foreach (var item in pageModel.EmpWrappedItems.Where(x => !x.IsSelected))
            {

                item.IsSelected = true;
                pageModel.AddEmployee(item.Item);
            }
        }

        /// <summary>
        /// Clears every selected employee row and removes each employee through both the handler
        /// and DeleteEmployee.
        /// </summary>
        private void SelectNoneEmp()
        {
            var pageModel = this.GetPageModel<EmailModel>();
            foreach (var item in pageModel.EmpWrappedItems.Where(x => x.IsSelected))
            {

                item.IsSelected = false;
                pageModel.DeleteEmployee(item.Item.Id);
            }
        }
        /// <summary>
        /// A tap flips the row's IsSelected, which drives the PropertyChanged handler that updates
        /// StudentItem or TeacherList. Resetting SelectedItem to null raises ItemSelected again
        /// with a null item, which the first check ignores. It also lets the same row be tapped
        /// again.
        /// </summary>
        private void ToggleSelected<T>(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
                return;
            var wrappedItem = (WrappedSelection<T>)e.SelectedItem;
            wrappedItem.IsSelected = !wrappedItem.IsSelected;
            ((ListView)sender).SelectedItem = null;
        }
        /// <summary>
        /// The cached page model is dropped and the page removed, so the press is handled here.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // The draft check runs before the cache entry and the page are removed. Returning true
            // stops Xamarin.Forms from doing its own back navigation on top of RemovePage.
            CheckBeforeNavigatingAway();
            this.RemovePageTypeFromCache<EmailModel>();
            Navigation.RemovePage(this);
            return true;
        }
        private void CheckBeforeNavigatingAway()
        {
            var model = this.GetPageModel<EmailModel>();
            // A draft counts as present if a group name, the member rows or StudentItem exist. An
            // empty but non-null StudentItem still counts.
            if ((model.SelectedGroupName != null) || (model.WrappedItems != null) || (model.StudentItem != null))
            {
                // DiscardEmailing is queued on the main thread, so it runs after
                // OnBackButtonPressed has already removed the page.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await this.GetPageModel<EmailModel>().DiscardEmailing();
                });
            }
        }
    }

}
