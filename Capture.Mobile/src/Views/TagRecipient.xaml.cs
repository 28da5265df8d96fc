/*
 * Code-behind for a page bound to TagRecipientPageModel that hides the back button and offers a
 * Done toolbar item instead. Done removes the page from the navigation stack and then calls the
 * page model's OnNavigateAway. Each time the page appears, the member list's selection is reset if
 * the model's message has no members.
 */
using Capture.Mobile.Common;
using Capture.Mobile.Resx;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamvvm;

namespace Capture.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TagRecipient : CaptureBasePage<TagRecipientPageModel>
    {
        public TagRecipient()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            TagRecipientPageModel tagRecipientPageModel = this.GetPageModel<TagRecipientPageModel>();
            NavigationPage.SetHasBackButton(this, false);
            var doneButtonToolBarItem = new ToolbarItem(AppResources.Done, null, () =>
            {
                OnDoneClicked();
            }, ToolbarItemOrder.Primary);
            // OnAppearing runs on every showing, so the item is added only when no toolbar item
            // already has the Done text, which prevents duplicates.
            if (this.ToolbarItems.All(x => x.Text != doneButtonToolBarItem.Text))
                this.ToolbarItems.Add(doneButtonToolBarItem);

            // A null message skips the reset and leaves the list's selection as it was.
            if (tagRecipientPageModel.Message != null && !tagRecipientPageModel.Message.Members.Any())
            {
                LstMembers.SelectedMembers = new System.Collections.Generic.List<System.Guid>();
            }
            base.OnAppearing();
        }

        private void OnDoneClicked()
        {
            // The page is removed before the page model is notified.
            Navigation.RemovePage(this);
            this.GetPageModel<TagRecipientPageModel>().OnNavigateAway();
        }

        protected override void OnDisappearing()
        {
            var tagRecipientPageModel = this.GetPageModel<TagRecipientPageModel>();

            base.OnDisappearing();
        }
    }
}
