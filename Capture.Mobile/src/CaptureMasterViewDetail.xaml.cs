/*
 * Loads more timeline items as the list scrolls to its end. Each time the page appears it hooks
 * the list's ItemAppearing event, and when the view model's last item comes into view, it starts
 * loading the next items unless a refresh is running.
 */
using System;
using System.Threading.Tasks;
using AsNum.XFControls;
using Capture.Mobile.Common;
using Capture.Mobile.ViewModels;
using FFImageLoading.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamvvm;

namespace Capture.Mobile
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CaptureMasterViewDetail : CaptureBasePage<TimelineViewModel>
    {
        public CaptureMasterViewDetail ()
		{
			InitializeComponent ();
        }

        private DateTime _lastRefreshTime;
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Removing first keeps exactly one subscription across repeated appearances.
            LstPosts.ItemAppearing -= LstPosts_ItemAppearing;
            LstPosts.ItemAppearing += LstPosts_ItemAppearing;
        }

        private void LstPosts_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var vm = this.GetPageModel();
            // The empty check also keeps Count - 1 below from indexing at -1.
            if (vm.IsRefreshing || vm.ListItems.Count == 0)
                return;

            // Reference comparison: only the exact last item object triggers loading.
            if (e.Item != (object)vm.ListItems[vm.ListItems.Count - 1])
                return;

            _lastRefreshTime = DateTime.Now;
            // The handler returns without awaiting the load.
            Task.Run(async () => {
                await vm.LoadNextItems();
            });
        }
    }
}
