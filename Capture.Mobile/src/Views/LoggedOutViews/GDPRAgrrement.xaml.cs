/*
 * Shows an activity indicator while web content loads, switching it on at construction and at each
 * navigation start, and off when a navigation finishes.
 */
using Capture.Mobile.Common;
using Capture.Mobile.Views.LoggedOutViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Capture.Mobile.Views.LoggedOutViews
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GDPRAgrrement : CaptureBasePage<GDPRAgrrementPageModel>
	{
		public GDPRAgrrement ()
		{
			InitializeComponent ();

            // Starts visible so the indicator covers the first load until OnNavigated hides it.
            ActivityIndicator.IsVisible = true;
        }

        protected void OnNavigating(object sender, WebNavigatingEventArgs e)
        {
            ActivityIndicator.IsVisible = true;
        }

        protected void OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            // Hides on every finished navigation, failed ones included, since the result in the
            // event args is not checked.
            ActivityIndicator.IsVisible = false;
        }
    }
}
