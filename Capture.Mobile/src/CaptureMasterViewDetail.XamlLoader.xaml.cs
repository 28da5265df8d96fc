/*
 * Loads this page's XAML at runtime, then stores its named ListView in LstPosts.
 */
using Capture.Mobile.Common;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace Capture.Mobile
{
    public partial class CaptureMasterViewDetail : CaptureBasePage<TimelineViewModel>
    {
        void __InitComponentRuntime()
        {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::Capture.Mobile.CaptureMasterViewDetail));
            // Must follow LoadFromXaml, because the named element exists only after the markup is
            // loaded.
            LstPosts = this.FindByName<global::Xamarin.Forms.ListView>("LstPosts");
        }
    }
}
