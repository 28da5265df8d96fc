/*
 * Builds in code the view tree for editing one question. The question's text editor and its list
 * of option editors bind to the current item's properties. Each option row comes from a separate
 * factory. The New Choice and Save buttons take their commands from the BindingContext of
 * CreateNewQuestion and pass the current item as the parameter. Labels get their text from the
 * translation markup extension.
 */
using Capture.Common.Controls;
using Capture.Mobile.Common;
using Capture.Mobile.Controls;
using Capture.Mobile.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Capture.Mobile.Views
{
    public partial class CreateNewQuestionPage : CaptureBasePage<CreateNewQuestionPageModel>
    {
        /// <summary>
        /// Creates a new grid on each call, and its bindings resolve against whatever binding
        /// context the grid receives.
        /// </summary>
        private object LoadQuestionTemplate()
        {
            var grid = new Grid { Padding = new Thickness(10d) };
            grid.RowDefinitions.Add(new RowDefinition());
            // There are two equal columns: the question fields go in column 0 and the Save button
            // in column 1, both in the single row.
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());

            var questionLayout = new StackLayout();
            Grid.SetRow(questionLayout, 0);
            Grid.SetColumn(questionLayout, 0);

            questionLayout.Children.Add(new Label { Text = Translate("AddYouQuestionText") });

            var questionEditor = new BorderedEditor();
            questionEditor.SetBinding(Editor.TextProperty, new Binding("QuestionText"));
            questionLayout.Children.Add(questionEditor);

            questionLayout.Children.Add(new Label { Text = Translate("AddYourQuestionSelection") });

            var optionsList = new StackList();
            optionsList.SetBinding(StackList.ItemsSourceProperty, new Binding("Options"));
            // The template calls LoadOptionTemplate for each option, so every option gets its own
            // editor.
            optionsList.SetValue(StackList.ItemTemplateProperty, new DataTemplate(LoadOptionTemplate));
            questionLayout.Children.Add(optionsList);

            var newChoiceButton = new Button { Text = Translate("NewChoice") };
            // The command path starts at CreateNewQuestion's BindingContext, while the parameter
            // binding "." passes the item this grid is bound to.
            newChoiceButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.AddChoice", source: CreateNewQuestion));
            newChoiceButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
            questionLayout.Children.Add(newChoiceButton);

            grid.Children.Add(questionLayout);

            var saveButton = new Button
            {
                Text = Translate("Save"),
                HorizontalOptions = LayoutOptions.End
            };
            saveButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.UpdateQuestion", source: CreateNewQuestion));
            saveButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
            Grid.SetRow(saveButton, 0);
            Grid.SetColumn(saveButton, 1);
            grid.Children.Add(saveButton);

            return grid;
        }

        private static object LoadOptionTemplate()
        {
            var optionLayout = new StackLayout();
            var optionEditor = new BorderedEditor();
            optionEditor.SetBinding(Editor.TextProperty, new Binding("OptionText"));
            optionLayout.Children.Add(optionEditor);
            return optionLayout;
        }

        private static string Translate(string key)
        {
            // Calls the extension outside XAML with a null service provider and casts its result
            // to string.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }
    }
}
