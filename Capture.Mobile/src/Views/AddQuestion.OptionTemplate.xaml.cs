/*
 * Supplies the page's item template for answer options: a bordered editor inside a stack layout,
 * bound to each option's text.
 */
namespace Capture.Mobile.Views
{
    using Capture.Mobile.Common;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Capture.Common;
    using Capture.Common.Controls;
    using Plugin.Media;
    
    public partial class AddQuestion : CaptureBasePage<AddQuestionModel>
    {
        private DataTemplate CreateOptionTemplate()
        {
            // The factory runs per rendered item, so options never share an editor.
            return new DataTemplate(() =>
            {
                var editor = new BorderedEditor();
                // Resolved against each item's BindingContext, so items need an OptionText
                // property.
                editor.SetBinding(Editor.TextProperty, "OptionText");

                var layout = new StackLayout();
                layout.Children.Add(editor);
                return layout;
            });
        }
    }
}
