/*
 * Code-behind for a page that switches between two panels on page-model events and keeps the
 * model's SelectedMembers id list in step with the checked state of wrapped member rows.
 * OnAppearing hooks the model's events. ModelReady attaches a change handler to each wrapped row,
 * and tapping a row flips its IsSelected, which that handler turns into adding or removing the
 * member id. HideAndDisplayPhotoBook swaps panel visibility and toolbar on the main thread, then
 * asks the model to refresh its members text.
 */
using System;
using System.Linq;
using Capture.Mobile.Common;
using Capture.Mobile.Extensions;
using Capture.Common.Controls;
using Capture.Mobile.Shared.ReadModels;
using Xamarin.Forms;
using Xamvvm;

namespace Capture.Mobile.Views.PhotoBook
{
    public partial class CreatePhotoBook : CaptureBasePage<CreatePhotoBookModel>
    {
        bool _isMembersVisible;

        public bool IsMembersVisible
        {
            get => _isMembersVisible;
            // Raises PropertyChanged only on a real change, so setting the same value again
            // notifies no binding.
            set
            {
                if (_isMembersVisible == value)
                    return;

                _isMembersVisible = value;
                OnPropertyChanged();
            }
        }

        public CreatePhotoBook()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            this.GetPageModel().HideAndDisplayPhotoBookScreen += HideAndDisplayPhotoBook;
            this.GetPageModel().ModelReady += ModelReady;
            this.GetPageModel().DisplayAlertRequest += PhotoBook_DisplayAlertRequest;

            base.OnAppearing();
        }

        /// <summary>
        /// The message comes from the event argument; the title and button text come from
        /// resources.
        /// </summary>
        async void PhotoBook_DisplayAlertRequest(object sender, string e)
        {            
            await DisplayAlert(Resx.AppResources.CreatePhotoBook, e, Resx.AppResources.OkButton);
        }

        protected override void OnDisappearing()
        {
            this.GetPageModel().DisplayAlertRequest -= PhotoBook_DisplayAlertRequest;

            base.OnDisappearing();
        }

        protected void ModelReady(object sender, bool e)
        {
            // Each time ModelReady fires, handlers are added to the current WrappedItems; the
            // list keeps a single ItemSelected handler.
            InitializeMultiSelect();
        }

        private void InitializeMultiSelect()
        {
            var vm = this.GetPageModel();

            foreach (var ws in vm.WrappedItems)
            {
                // Any property change on a row lands here. An id is added only when the row is
                // selected and the id is absent, and removed only when deselected and present, so
                // the list never holds duplicates; a null SelectedMembers skips both branches.
                ws.PropertyChanged += (object o, System.ComponentModel.PropertyChangedEventArgs e) =>
                {
                    var x = (Capture.Common.Controls.WrappedSelection < Shared.ReadModels.MemberSummary > )o;

                    if (x.IsSelected)
                    {
                        if (vm.SelectedMembers == null || vm.SelectedMembers.Contains(x.Item.Id))
                            return;
                        var itm = vm.Members.FirstOrDefault(g=>g.Id== x.Item.Id);
                        vm.SelectedMembers.Add(x.Item.Id);
                    }
                    else
                    {
                        if (vm.SelectedMembers == null || !vm.SelectedMembers.Contains(x.Item.Id))
                            return;
                        vm.SelectedMembers.Remove(x.Item.Id);                        
                    }
                };
            }

            // Removed first, so a second ModelReady does not add a handler that flips the row back.
            MembersList.ItemSelected -= MembersList_ItemSelected;
            MembersList.ItemSelected += MembersList_ItemSelected;
        }

        /// <summary>
        /// A tap does not set selection directly: it flips IsSelected, and the row's
        /// PropertyChanged handler then updates SelectedMembers.
        /// </summary>
        private void MembersList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Setting SelectedItem to null below raises ItemSelected again with null; returning
            // here ends that second call.
            if (e.SelectedItem == null)
                return;

            var item = (e.SelectedItem as Capture.Common.Controls.WrappedSelection<Shared.ReadModels.MemberSummary>);
            item.IsSelected = !item.IsSelected;

            // Deselect 
            ((ListView)sender).SelectedItem = null;
        }

        /// <summary>
        /// With true, the member panel shows, the back button hides and a Done item is added whose
        /// action calls this method with false, restoring the other panel, the back button and an
        /// empty toolbar.
        /// </summary>
        public void HideAndDisplayPhotoBook(object sender, bool displayPayments)
        {
            var doneButtonToolBarItem = new ToolbarItem(Resx.AppResources.Done, null, () => HideAndDisplayPhotoBook(null, false),
                ToolbarItemOrder.Primary, 0);

            var vm = this.GetPageModel();

            // View and toolbar changes run on the UI thread whatever thread raised the event.
            Device.BeginInvokeOnMainThread(() =>
            {
                SlSelectMembers.IsVisible = displayPayments;
                SlCreatePhotoBook.IsVisible = !displayPayments;
                if (displayPayments)
                {
                    NavigationPage.SetHasBackButton(this, false);
                    // Cleared first so Done is the only toolbar item.
                    ToolbarItems.Clear();
                    if (ToolbarItems.All(x => x.Text != doneButtonToolBarItem.Text))
                        ToolbarItems.Add(doneButtonToolBarItem);
                }
                else
                {
                    NavigationPage.SetHasBackButton(this, true);
                    if (ToolbarItems.Any())
                        ToolbarItems.Clear();
                }

                // Runs after the panel switch, inside the same main-thread block.
                vm.UpdateMembersText();
            });
        }
    }
}
