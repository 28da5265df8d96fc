/*
 * Xamarin.Forms page code-behind that adds a Done toolbar item and focuses an attainment level
 * picker whenever its page model raises RequestAttainmentLevelPicker. The handler is attached on
 * appearing and detached on disappearing, which also resets grouped targets; Done removes the
 * page, then notifies the page model.
 */
using System;
using System.Linq;
using Capture.Mobile.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamvvm;

namespace Capture.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddCurriculum
    {
        public AddCurriculum()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            var doneButtonToolBarItem = new ToolbarItem(AppResources.Done, null, OnDoneClicked, ToolbarItemOrder.Primary);

            // Each appearance builds a new item, so matching on text stops duplicate Done buttons.
            if (ToolbarItems.All(x => x.Text != doneButtonToolBarItem.Text))
            {
                ToolbarItems.Add(doneButtonToolBarItem);
            }

            this.GetPageModel<AddCurriculumViewModel>().RequestAttainmentLevelPicker += OpenAttainmentLevelPicker;

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            var viewModel = this.GetPageModel<AddCurriculumViewModel>();

            viewModel.RequestAttainmentLevelPicker -= OpenAttainmentLevelPicker;
            viewModel.ResetAgeBandGroupedTargets();

            base.OnDisappearing();
        }

        void OpenAttainmentLevelPicker(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Unfocusing first lets Focus reopen a picker that is already focused.
                if (AttainmentLevelPicker.IsFocused)
                {
                    AttainmentLevelPicker.Unfocus();
                }

                AttainmentLevelPicker.Focus();
            });
        }

        void AttainmentLevelPicker_OnUnfocused(object sender, FocusEventArgs e)
        {
            // Clearing the selection means the picker reopens with nothing chosen.
            AttainmentLevelPicker.SelectedIndex = -1;
            AttainmentLevelPicker.Unfocus();
        }

        void OnDoneClicked()
        {
            Navigation.RemovePage(this);
            this.GetPageModel<AddCurriculumViewModel>().OnNavigateAway();
        }
    }
}
