/*
 * Builds in code two templates for the question page: a question area and a file row. The question
 * area has a localized label, a bound editor and a save button; the file row has a file-name label
 * and a tappable remove icon. Values such as QuestionText and FileName bind to each template's own
 * binding context. Commands and the icon bind through the page itself, so they come from the
 * page's view model.
 */
using Capture.Common.Controls;
using Capture.Mobile.Common;
using Capture.Mobile.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Capture.Mobile.Views
{
    public partial class CreateNewQuestionPage : CaptureBasePage<CreateNewQuestionPageModel>
    {
        public CreateNewQuestionPage() : base(true)
        {

        }

        private static string Translate(string key)
        {
            var extension = new TranslateExtension { Text = key };
            // Calls the markup extension outside XAML with no service provider. The cast assumes
            // the extension yields a string for the key.
            return (string)((IMarkupExtension)extension).ProvideValue(null);
        }

        private object LoadQuestionTemplate()
        {
            var grid = new Grid { Padding = new Thickness(10) };
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());

            var questionLabel = new Label { Text = Translate("AddYouQuestionText") };
            Grid.SetRow(questionLabel, 0);
            Grid.SetColumn(questionLabel, 0);
            grid.Children.Add(questionLabel);

            var yesNoQuestionEditor = new BorderedEditor();
            yesNoQuestionEditor.SetBinding(Editor.TextProperty, new Binding("QuestionText"));
            Grid.SetRow(yesNoQuestionEditor, 1);
            Grid.SetColumn(yesNoQuestionEditor, 0);
            grid.Children.Add(yesNoQuestionEditor);

            var saveButton = new Button
            {
                Text = Translate("Save"),
                HorizontalOptions = LayoutOptions.End
            };
            // Uses the page as the binding source so the command resolves on the page's view model
            // rather than on the template's item. The next binding passes that item itself as the
            // parameter.
            saveButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.UpdateQuestion", source: this));
            saveButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
            // The save button sits in row 0, column 1, beside the label. The editor takes only row
            // 1, column 0.
            Grid.SetRow(saveButton, 0);
            Grid.SetColumn(saveButton, 1);
            grid.Children.Add(saveButton);

            return grid;
        }

        private object LoadFileTemplate()
        {
            var layout = new StackLayout { Orientation = StackOrientation.Horizontal };

            var fileNameLabel = new Label();
            fileNameLabel.SetDynamicResource(VisualElement.StyleProperty, "TimeLineItem");
            fileNameLabel.VerticalOptions = LayoutOptions.Center;
            fileNameLabel.SetBinding(Label.TextProperty, new Binding("FileName"));
            fileNameLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
            layout.Children.Add(fileNameLabel);

            var removeImage = new Image
            {
                WidthRequest = 20d,
                HeightRequest = 20d
            };
            removeImage.SetBinding(Image.SourceProperty, new Binding("BindingContext.RemoveNotificationIcon", source: this));
            removeImage.HorizontalOptions = LayoutOptions.End;
            removeImage.VerticalOptions = LayoutOptions.Center;

            var removeTap = new TapGestureRecognizer();
            removeTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            // Same pattern as the save button: the command comes from the page's view model, and
            // the tapped row's own context becomes the parameter.
            removeTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.RemoveFile", source: this));
            removeImage.GestureRecognizers.Add(removeTap);
            layout.Children.Add(removeImage);

            // Wrapped in a ViewCell so it can serve as a list cell, whereas the question template
            // returns the bare grid.
            return new ViewCell { View = layout };
        }
    }
}
