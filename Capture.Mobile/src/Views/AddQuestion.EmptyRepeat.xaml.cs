namespace Capture.Mobile.Views
{
    using Capture.Mobile.Common;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Defines the <see cref="AddQuestion"/>.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddQuestion : CaptureBasePage<AddQuestionModel>
    {
    }
}
