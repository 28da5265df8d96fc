using System.Linq;
using Capture.Mobile.Common;
using Capture.Mobile.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamvvm;

namespace Capture.Mobile.Views.CreateObservationViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArtifactUpload : CaptureBasePage<ArtifactUploadPageModel>
    {
        public ArtifactUpload()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            var doneButtonToolBarItem = new ToolbarItem(AppResources.Done, null, OnDoneClicked,
                ToolbarItemOrder.Primary);
            // OnAppearing runs each time the page comes back into view, so the Done item is
            // matched by its text to avoid adding a duplicate.
            if (ToolbarItems.All(x => x.Text != doneButtonToolBarItem.Text))
            {
                ToolbarItems.Add(doneButtonToolBarItem);
            }

            base.OnAppearing();

            // allow rotation on this page so user can view mp4 videos in full screen
            Utils.EnableRotation();
        }

        void OnDoneClicked()
        {
            // The page leaves the navigation stack before the page model is told, so
            // OnNavigateAway runs with this page already removed.
            Navigation.RemovePage(this);
            this.GetPageModel<ArtifactUploadPageModel>().OnNavigateAway();
        }

        protected override void OnDisappearing()
        {
            // Lock back to portrait when leaving page to maintain uniform, non-landscape layout on other pages
            Utils.DisableRotation();
            base.OnDisappearing();
        }
    }
}
