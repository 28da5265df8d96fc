/*
 * Code-behind for a master-detail menu pane: it exposes its menu list and, on appearing,
 * subscribes to its page model's NavigationStarted event so that a navigation closes the menu.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamvvm;

namespace Capture.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagingMasterMaster : Common.CaptureBasePage<MessagingMasterMasterViewModel>
    {
        public ListView ListView;

        public MessagingMasterMaster()
        {
            InitializeComponent();

            ListView = MenuItemsListView;
        }

        protected override void OnAppearing()
        {
            (this as Xamvvm.IBasePage<MessagingMasterMasterViewModel>).GetPageModel().NavigationStarted += MessagingMasterMaster_NavigatingStarted;

            base.OnAppearing();
        }

        void MessagingMasterMaster_NavigatingStarted(object sender, EventArgs e)
        {
            // The direct cast throws if MainPage is not a MasterDetailPage, so the null check only
            // covers a missing main page.
            var masterDetailPage = (MasterDetailPage)Xamarin.Forms.Application.Current.MainPage;
            if (masterDetailPage != null)
            {
                // Hiding the master pane reveals the detail page once navigation begins.
                masterDetailPage.IsPresented = false;
                masterDetailPage.MasterBehavior = MasterBehavior.SplitOnPortrait;
            }
        }
    }
}
