/*
 * Xamarin.Forms page typed to MyKeyChildrenModel through the shared base page; its constructor
 * turns the navigation bar on, then builds the XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Capture.Mobile.Views {
	[global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class MyKeyChildren : global::Capture.Mobile.Common.CaptureBasePage<global::Capture.Mobile.Views.MyKeyChildrenModel> {
		public MyKeyChildren() {
			NavigationPage.SetHasNavigationBar(this, true);
			// Creates the controls declared in this page's XAML, which the attribute compiles at
			// build time.
			InitializeComponent();
		}
	}
}
