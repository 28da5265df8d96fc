/*
 * Adds a Done toolbar button which removes this page from the navigation stack and then notifies
 * its page model that it was navigated away from.
 */
using System.Linq;
using Capture.Mobile.Common;
using Xamarin.Forms;
using Xamvvm;

namespace Capture.Mobile.Views.CreateObservationViews
{
    public partial class LinkObservation : CaptureBasePage<LinkObservationPageModel>
    {
        public LinkObservation()
        {
            InitializeComponent();

            var doneButtonToolBarItem = new ToolbarItem(Resx.AppResources.Done, null, () => OnDoneClicked(), ToolbarItemOrder.Primary);

            // Compares by text so that, if an item with the same text already exists after
            // InitializeComponent, a second one is not added.
            if (ToolbarItems.All(x => x.Text != doneButtonToolBarItem.Text))
            {
                ToolbarItems.Add(doneButtonToolBarItem);
            }
        }

        private void OnDoneClicked()
        {
            Navigation.RemovePage(this);
            this.GetPageModel().OnNavigateAway();
        }
    }
}
