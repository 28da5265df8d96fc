/*
 * Selecting a menu item creates a page of the item's target type, shows it in a new navigation
 * page as the detail, and closes the menu.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Capture.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagingMaster : MasterDetailPage
    {
        public MessagingMaster()
        {
            InitializeComponent();
            MasterPage.ListView.ItemSelected += ListView_ItemSelected;
        }

        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as MessagingMasterMenuItem;
            if (item == null)
                return;

            var page = (Page)System.Activator.CreateInstance(item.TargetType);
            page.Title = item.Title;

            Detail = new NavigationPage(page);
            IsPresented = false;

            // Clearing lets the same item be chosen again; the null selection this raises is
            // ignored by the check above.
            MasterPage.ListView.SelectedItem = null;
        }
    }
}
