/*
 * Builds the add-question page from its compiled XAML, then sets up its app bar through the
 * navigation service as a home page and marks its model as tabbed.
 */
using Capture.Common.Controls;
using Capture.Mobile.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamvvm;
using Xamarin.Essentials;
using Capture.Mobile.Common;
using FFImageLoading.Forms;
using System.Linq.Expressions;

namespace Capture.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddQuestion : CaptureBasePage<AddQuestionModel>
    {
        public AddQuestion()
        {
            InitializeComponent();

            NavigationService.ConfigureAppBarForHomePage(this);
            SetModelIsTabbed(true);
        }
    }
}
