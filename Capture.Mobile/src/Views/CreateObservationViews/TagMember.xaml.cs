/*
 * Lets the user tag members: the constructor adds one Done toolbar item, and each appearance
 * subscribes to the page model's ModelReady event. When the model is ready with groups, the page
 * wires commands in both directions: the lozenge control's remove command calls into the model,
 * and the model gets UpdateLozenzes and UpdateMemberSelections commands that redraw lozenges from
 * DctSelectedMembers and sync switch states with SelectedMembers. With no groups it shows an alert
 * and pops the page. Switch toggles pass the member to the model's add or remove command.
 */
using Capture.Mobile.Common;
using Capture.Mobile;
using Capture.Mobile.Controls;
using Capture.Mobile.Resx;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamvvm;

namespace Capture.Mobile.Views.CreateObservationViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TagMember : CaptureBasePage<TagMemberPageModel>
    {
        public TagMember()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);

            var doneButtonToolBarItem = new ToolbarItem(AppResources.Done, null, () =>
           {
               OnDoneClicked();
           }, ToolbarItemOrder.Primary);

            // The Done item is added only when no existing toolbar item has the same text, so it
            // cannot appear twice.
            if (ToolbarItems.All(x => x.Text != doneButtonToolBarItem.Text))
                ToolbarItems.Add(doneButtonToolBarItem);
        }
        protected override void OnAppearing()
        {
            ((CaptureBasePage<TagMemberPageModel>)this).GetPageModel<TagMemberPageModel>().ModelReady += Vm_ModelReady;
            base.OnAppearing();
        }

        private void Vm_ModelReady(object sender, bool e)
        {
            var vm = ((CaptureBasePage<TagMemberPageModel>)this).GetPageModel<TagMemberPageModel>();
            if (vm.Groups != null && vm.Groups.Count > 0)
            {
                // Removing a lozenge first redraws from the model's selection, then passes the
                // removed key to the model's LozenzeRemoved command.
                Lozenges.RemoveCommand = new Command<Guid>((key) =>
                {
                    Lozenges.Items = vm.DctSelectedMembers;
                    UpdateLozenges(vm);
                    vm.LozenzeRemoved?.Execute(key);
                });
                vm.UpdateLozenzes = new Command(() =>
                {
                    UpdateLozenges(vm);
                });
                Lozenges.Items = vm.DctSelectedMembers;
                UpdateLozenges(vm);
                vm.UpdateMemberSelections = new Command<object>((p) =>
                {
                    if (vm.SelectedMembers == null)
                    {
                        return;
                    }

                    // Both selected and deselected rows are set here, because IsSelected comes
                    // from whether the item's Id is in SelectedMembers.
                    foreach (var member in LstMembers.WrappedItems)
                    {
                        member.IsSelected = vm.SelectedMembers.Contains(member.Item.Id);
                    }
                    Utils.SendDataToAmplitude("TagStudentPage_UpdateSelectedMembers_Click");
                });
            }
            else
            {
                // The alert and pop run on the main thread, and the pop waits until the alert is
                // dismissed.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert(AppResources.NoMembers, AppResources.NoOrganisationMembersBody, AppResources.OkButton);
                    lblNoGroups.IsVisible = true;
                    await vm.PopPageAsync();
                });
            }
        }

        void UpdateLozenges(TagMemberPageModel vm)
        {
            // A null or empty selection clears the lozenges; any other count displays them.
            if (vm.DctSelectedMembers != null && vm.DctSelectedMembers.Count > 0)
            {
                Lozenges.DisplayLozenges();
            }
            else
            { 
                Lozenges.ClearLozenges();
            }
        }



        async void OnDoneClicked()
        {
            await Navigation.PopAsync(true);
            // The page is popped first; its page model is then removed from the cache and told it
            // has navigated away.
            this.RemovePageTypeFromCache<TagMemberPageModel>();
            this.GetPageModel<TagMemberPageModel>().OnNavigateAway();
        }

        private void OnToggled(object sender, ToggledEventArgs e)
        {
            var vm = this.GetPageModel<TagMemberPageModel>();
            if (((Switch)sender).BindingContext is SelectableMemberSummary member)
            {
                if (e.Value) vm.OnMemberAdded?.Execute(member); else vm.OnMemberRemoved?.Execute(member);
            }
            // Each toggle assigns the same two commands that Vm_ModelReady sets, bound to the
            // current page model.
            Lozenges.RemoveCommand = new Command<Guid>((key) =>
            {
                Lozenges.Items = vm.DctSelectedMembers;
                UpdateLozenges(vm);
                vm.LozenzeRemoved?.Execute(key);
            });
            vm.UpdateLozenzes = new Command(() =>
            {
                UpdateLozenges(vm);
            });
        }
    }
}
