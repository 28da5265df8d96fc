/*
 * Page for notifications that, each time it appears, offers a localized toolbar button that runs
 * the page model's ClearAll.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Xamvvm;

using Capture.Mobile;
using Capture.Mobile.Resx;
using Capture.Mobile.Common;

namespace Capture.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationsPage : CaptureBasePage<NotificationsPageModel>
    {
        public NotificationsPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            var clearButton = new ToolbarItem
            {
                Text = AppResources.ClearAll,
                Command = new Command(this.GetPageModel().ClearAll)
            };
            // OnAppearing runs on every return to the page, so this check on button text keeps
            // repeated visits from stacking duplicate buttons. A new item is still built each time
            // and dropped when one already exists.
            if (this.ToolbarItems.All(x => x.Text != clearButton.Text))
            {
                this.ToolbarItems.Add(clearButton);
            }
        }
    }
}
