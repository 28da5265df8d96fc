/*
 * Code-behind for a XAML page, compiled at build time, whose base class is parameterized with
 * QuestionTypeReplyListModel.
 */
using Capture.Mobile.Common;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Capture.Mobile.Views.Messaging
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionTypeReplyList : CaptureBasePage<QuestionTypeReplyListModel>
    {
        /// <summary>
        /// InitializeComponent builds the XAML-declared elements, so it must run before any of them
        /// are used.
        /// </summary>
        public QuestionTypeReplyList() => InitializeComponent();
    }
}
