/*
 * Shows a message's details and, for a read-only message written by another user than the
 * device's, adds a Reply toolbar item that calls the page model's Reply; on disappearing it clears
 * the toolbar, drops its page type from the cache and removes itself from navigation.
 */
using Capture.Mobile.Common;
using Capture.Mobile.Resx;
using WELVOTO.Mobile.Core.State;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamvvm;

namespace Capture.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageDetailPage : CaptureBasePage<MessageDetailPageModel>
    {
        public MessageDetailPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            var vm = this.GetPageModel<MessageDetailPageModel>();

            // The toolbar check is queued to the main thread rather than run inline.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (vm.Message != null && vm.Message.AuthorUserId != DeviceSettings.Instance.UserId && vm.Message.ReadOnly)
                {
                    var replydButtonToolBarItem = new ToolbarItem(AppResources.Reply, null, OnReplyClicked, ToolbarItemOrder.Primary, 0);

                    // Matching on text keeps a repeated OnAppearing from adding a second Reply
                    // item.
                    if (ToolbarItems.All(x => x.Text != replydButtonToolBarItem.Text))
                    {
                        ToolbarItems.Add(replydButtonToolBarItem);
                    }
                }


            });

            base.OnAppearing();
        }

        private void OnReplyClicked()
        {
            var vm = this.GetPageModel<MessageDetailPageModel>();
            vm.Reply();
        }

        protected override void OnDisappearing()
        {
            // Clearing here means the Reply item is decided afresh on the next appearance.
            ToolbarItems.Clear();
            this.RemovePageTypeFromCache<MessageDetailPageModel>();
            this.Navigation.RemovePage(this);
            base.OnDisappearing();
        }
        
    }
}
