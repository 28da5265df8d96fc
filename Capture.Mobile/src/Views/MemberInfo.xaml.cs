/*
 * Defines a XAML page built on CaptureBasePage with MemberInfoModel; it switches the navigation
 * bar on before building the compiled layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Capture.Mobile.Common;
using Capture.Common;

namespace Capture.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MemberInfo : CaptureBasePage<MemberInfoModel>
    {
        public MemberInfo()
        {
            NavigationPage.SetHasNavigationBar(this, true);
            InitializeComponent();
        }
    }
}
