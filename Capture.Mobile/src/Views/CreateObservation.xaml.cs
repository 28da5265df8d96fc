/*
 * Code-behind for the observation page. The constructor builds the Save and Delete toolbar items.
 * A Publish item is added later, once the page model raises ModelReady, unless the post's status
 * is FeedbackReceived. Page-model events are attached while the page is shown and detached when it
 * disappears. Back navigation may prompt to discard or save, then removes both the page and its
 * cached page model. Publishing needs at least one achievement, and a successful publish leaves
 * the page through the same back path.
 */
using Capture.Mobile.Common;
using Capture.Mobile.Resx;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamvvm;

namespace Capture.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateObservation : CaptureBasePage<CreateObservationPageModel>
    {
        public CreateObservation()
        {
            InitializeComponent();
            // The action rows (photos, tags, curriculum, link) are built by the action item template.
            ActionItemsView.ItemTemplate = CreateActionItemTemplate();

            NavigationPage.SetHasBackButton(this, false);

            var saveToolBarItem = new ToolbarItem(AppResources.Save, null, async () => await OnSaveClicked(false), ToolbarItemOrder.Primary, 0);
            var deleteToolBarItem = new ToolbarItem(AppResources.Delete, null, async () => await OnDeleteClicked(), ToolbarItemOrder.Primary, 1);

            // Items are matched by label text only, so an existing item with the same label
            // prevents a duplicate from being added.
            if (ToolbarItems != null && ToolbarItems.All(x => x.Text != saveToolBarItem.Text))
            {
                ToolbarItems.Add(saveToolBarItem);
            }

            if (ToolbarItems != null && ToolbarItems.All(x => x.Text != deleteToolBarItem.Text))
            {
                ToolbarItems.Add(deleteToolBarItem);
            }

            // Any FeedbackPublish item already present is removed, so that action is not offered
            // on this page.
            var existing = ToolbarItems?.FirstOrDefault(x => x.Text == AppResources.FeedbackPublish);
            if (existing != null)
            {
                ToolbarItems?.Remove(existing);
            }
        }

        protected override void OnAppearing()
        {
            var vm = this.GetPageModel<CreateObservationPageModel>();

            // Handlers are added here and removed in OnDisappearing, so returning to the page
            // attaches each one only once and events never fire twice.
            vm.ModelReady += ModelReady;
            vm.RequestCurriculumPicker += OpenCurriculumPicker;

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            var vm = this.GetPageModel<CreateObservationPageModel>();

            vm.ModelReady -= ModelReady;
            vm.RequestCurriculumPicker -= OpenCurriculumPicker;

            base.OnDisappearing();
        }
        private void OpenCurriculumPicker(object sender, EventArgs e)
        {
            // The event can be raised off the UI thread, so focus changes are marshalled to the
            // main thread. Unfocusing first lets Focus take effect again when the picker already
            // has focus.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (CurriculumPicker.IsFocused == true)
                {
                    CurriculumPicker.Unfocus();
                }
                CurriculumPicker.Focus();
            });
        }

        private void CurriculumPicker_OnUnfocused(object sender, FocusEventArgs e)
        {
            // An index of -1 means no selection, so the next time the picker opens it starts
            // empty.
            CurriculumPicker.SelectedIndex = -1;
            CurriculumPicker.Unfocus();
        }

        protected async Task OnDeleteClicked()
        {
            var vm = this.GetPageModel<CreateObservationPageModel>();

            var message = AppResources.ConfirmPostDelete;

            var answer = await DisplayAlert(AppResources.Delete, message, AppResources.YesButton, AppResources.NoButton);
            if (answer)
            {
                await vm.DeletePost();
            }
        }

        /// <summary>
        /// Both the hardware back button and a successful publish end here.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // The prompt is only queued on the main thread, so the page is removed before the user
            // answers. The answer still deletes or saves through the page model captured in the
            // closure.
            CheckBeforeNavigatingAway();
            this.RemovePageTypeFromCache<CreateObservationPageModel>();
            this.Navigation.RemovePage(this);
            // Returning true marks the back press as handled, so the default pop does not also run
            // after RemovePage.
            return true;
        }

        private void CheckBeforeNavigatingAway()
        {
            var vm = this.GetPageModel<CreateObservationPageModel>();
            var status = vm.GetWorkflowStatus();

            // Only the Unknown status prompts; every other status leaves silently.
            if (status == Shared.Enums.PostWorkflowStatus.Unknown)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    bool answer = await DisplayAlert(AppResources.Exit, AppResources.DiscardPostCnfMsg, AppResources.YesButton, AppResources.NoButton);
                    if (answer)
                    {
                        await vm.DeletePost();
                    }
                    else
                    {
                        vm.SavePost();
                    }
                });
            }
        }

        protected void ModelReady(object sender, bool e)
        {
            var vm = this.GetPageModel<CreateObservationPageModel>();
            Device.BeginInvokeOnMainThread(() =>
            {
                if (vm.GetWorkflowStatus() != Shared.Enums.PostWorkflowStatus.FeedbackReceived)
                {
                    // Priority 2 places Publish after Save (0) and Delete (1).
                    var publishToolBarItem = new ToolbarItem(AppResources.Publish, null, async () => await OnSaveClicked(true), ToolbarItemOrder.Primary, 2);
                    if (ToolbarItems != null && ToolbarItems.All(x => x.Text != publishToolBarItem.Text))
                    {
                        ToolbarItems.Add(publishToolBarItem);
                    }
                }
            });
        }

        private async Task OnSaveClicked(bool publish)
        {
            var vm = this.GetPageModel<CreateObservationPageModel>();

            //Only publish if curriculums are set. Else just save.
            if (publish)
            {
                // Publishing needs at least one curriculum achievement; with none, an alert is
                // shown and nothing is saved.
                if (vm.Post.Achievements.Count > 0)
                {
                    vm.SavePost(true);
                    await DisplayAlert(AppResources.Publish, AppResources.ObservationPublished, AppResources.OkButton);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Leaves the page through the back path, which also clears the cached page
                        // model.
                        OnBackButtonPressed();
                    });
                }
                else
                {
                    await DisplayAlert(AppResources.Publish, AppResources.PostAboutSpecFramework, AppResources.OkButton);
                    return;
                }
            }
            else
            {
                // A plain save keeps the user on the page.
                vm.SavePost();
                await DisplayAlert(AppResources.Save, AppResources.ObservationSaved, AppResources.OkButton);
            }
        }
    }
}
