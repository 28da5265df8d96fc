/*
 * Builds the question-entry layouts for freeform and numeric questions in code, and handles the
 * page's file-upload event. Each template returns a two-row, two-column grid holding a translated
 * prompt label above an editor bound to QuestionText, with a shared Save button in the right
 * column. The editor binding resolves against the binding context the grid inherits once it is
 * placed. The Save command is instead looked up on the page's own context.
 */
using System;
using System.ComponentModel;
using Capture.Common.Controls;
using Capture.Mobile.Common;
using Capture.Mobile.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Capture.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateNewQuestionPage : CaptureBasePage<CreateNewQuestionPageModel>
    {
       

        /// <summary>
        /// Waits for the page model's upload to finish before checking the file list. The list is
        /// shown only when the upload left at least one file; a null or empty list leaves
        /// visibility unchanged.
        /// </summary>
        async void UploadFile(object sender, System.EventArgs e)
        {
            await pm.UploadDocs();
            if (pm?.FilesList?.Count > 0)
            {
                pm.IsFileListVisible = true;
            }
        }

        Grid LoadFreeformQuestionTemplate()
        {
            var grid = new Grid { Padding = new Thickness(10) };
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());

            // The prompt comes from calling the translation extension directly with no service
            // provider, using the same key in both templates.
            var questionLabel = new Label
            {
                Text = (string)new TranslateExtension { Text = "AddYouQuestionText" }.ProvideValue(null)
            };
            Grid.SetRow(questionLabel, 0);
            Grid.SetColumn(questionLabel, 0);
            grid.Children.Add(questionLabel);

            var freeformQuestionEditor = new BorderedEditor();
            freeformQuestionEditor.SetValue(BorderedEditor.PaddingProperty, new Thickness(10));
            freeformQuestionEditor.SetDynamicResource(VisualElement.StyleProperty, "DefaultBorderedEditor");
            // The binding is by path name, so QuestionText is read from the grid's inherited
            // binding context.
            freeformQuestionEditor.SetBinding(Editor.TextProperty, "QuestionText");
            Grid.SetRow(freeformQuestionEditor, 1);
            Grid.SetColumn(freeformQuestionEditor, 0);
            grid.Children.Add(freeformQuestionEditor);

            grid.Children.Add(CreateSaveButton());
            return grid;
        }

        Grid LoadNumericQuestionTemplate()
        {
            var grid = new Grid { Padding = new Thickness(10) };
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());

            var questionLabel = new Label
            {
                Text = (string)new TranslateExtension { Text = "AddYouQuestionText" }.ProvideValue(null)
            };
            Grid.SetRow(questionLabel, 0);
            Grid.SetColumn(questionLabel, 0);
            grid.Children.Add(questionLabel);

            var numericQuestionEditor = new BorderedEditor();
            numericQuestionEditor.SetBinding(Editor.TextProperty, "QuestionText");
            Grid.SetRow(numericQuestionEditor, 1);
            Grid.SetColumn(numericQuestionEditor, 0);
            grid.Children.Add(numericQuestionEditor);

            grid.Children.Add(CreateSaveButton());
            return grid;
        }

        Button CreateSaveButton()
        {
            var saveButton = new Button
            {
                Text = "Save",
                HorizontalOptions = LayoutOptions.End
            };
            // Using the page as the binding source takes the command from the page's binding
            // context, whatever context the grid itself inherits.
            saveButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.UpdateQuestion", source: this));
            // The dot path passes the button's own inherited binding context as the command
            // parameter.
            saveButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
            Grid.SetRow(saveButton, 0);
            Grid.SetColumn(saveButton, 1);
            // Spanning both rows keeps the button beside both the label and the editor in the
            // right-hand column.
            Grid.SetRowSpan(saveButton, 2);
            return saveButton;
        }
    }
}
