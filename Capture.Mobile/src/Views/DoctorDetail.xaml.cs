/*
 * Code-behind for a page over PostDetailModel that loads its compiled XAML layout and ties the
 * page title to bound data.
 */
using PCLStorage;
using Capture.Mobile.Common;
using Com.OneSignal;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Capture.Mobile.Shared;
using Capture.Mobile.ViewModels;

namespace Capture.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PostDetail : CaptureBasePage<PostDetailModel>
    {
        public PostDetail()
        {
            InitializeComponent();

            // The "Title" path resolves against the page's BindingContext at runtime, so the title
            // stays unset until that context supplies a Title property.
            this.SetBinding(TitleProperty, "Title");            
        }
    }
}
