/*
 * Code-behind for the page that adds or edits a question within a question section. The
 * constructor hands the page's data to the view model when the model is created.
 * CreateQuestionView builds one question's editor in code: a prompt, a text editor bound to the
 * question text, and Save/Delete buttons whose commands come from the page's view model.
 */
using Capture.Mobile.Common;
using Capture.Mobile.ViewModels;

using Xamvvm;
using Capture.Common.Models;
using Capture.Mobile.Controls;

using System.ComponentModel;

using Xamarin.Forms;

namespace Capture.Mobile.Views
{
    public partial class AddQuestion : CaptureBasePage<AddQuestionModel>
    {
        public AddQuestion () 
        {

            // The `as` cast gives Init a null section when PageData is not a
            // QuestionSectionComponent.
            this.ModelCreatedCallback = (model) => {
              ((AddQuestionModel)model).Init(this.PageData as QuestionSectionComponent);
            };

			InitializeComponent();
			
            
        }

        /// <summary>
        /// The grid's own BindingContext supplies QuestionText for the editor and the command
        /// parameter for both buttons.
        /// </summary>
        private Grid CreateQuestionView()
        {
            var questionGrid = new Grid();
            // Three default rows hold the prompt, the editor and the button strip, in that order.
            questionGrid.RowDefinitions.Add(new RowDefinition());
            questionGrid.RowDefinitions.Add(new RowDefinition());
            questionGrid.RowDefinitions.Add(new RowDefinition());
            questionGrid.ColumnDefinitions.Add(new ColumnDefinition());

            var questionLabel = new Label
            {
                Text = "Add your question text"
            };
            questionLabel.SetDynamicResource(VisualElement.StyleProperty, "StandardDark");
            Grid.SetRow(questionLabel, 0);
            Grid.SetColumn(questionLabel, 0);
            questionLabel.VerticalTextAlignment = TextAlignment.Center;
            questionGrid.Children.Add(questionLabel);

            var freeformQuestionEditor = new Capture.Common.Controls.BorderedEditor();
            // The binding has no source, so it reads QuestionText from the BindingContext that the
            // editor inherits from its grid.
            freeformQuestionEditor.SetBinding(Editor.TextProperty, new Binding("QuestionText"));
            Grid.SetRow(freeformQuestionEditor, 1);
            Grid.SetColumn(freeformQuestionEditor, 0);
            questionGrid.Children.Add(freeformQuestionEditor);

            var buttonGrid = new Grid();
            Grid.SetRow(buttonGrid, 2);
            Grid.SetColumn(buttonGrid, 0);
            // The column weights 2:3:3:2 put Save and Delete in the two middle columns, each 3/10
            // of the width, with 2/10 margins on either side.
            buttonGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });

            var saveButton = new Button();
            Grid.SetRow(saveButton, 0);
            Grid.SetColumn(saveButton, 1);
            saveButton.Text = "Save";
            saveButton.SetDynamicResource(VisualElement.StyleProperty, "ParentPrimaryButton");
            // The command binding uses the page as its source, so it resolves UpdateQuestion on
            // the page's view model rather than on the question item.
            saveButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.UpdateQuestion", source: this));
            // The "." path passes the button's inherited BindingContext, the question item, as the
            // command argument.
            saveButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
            buttonGrid.Children.Add(saveButton);

            var deleteButton = new Button();
            Grid.SetRow(deleteButton, 0);
            Grid.SetColumn(deleteButton, 2);
            deleteButton.Text = "Delete";
            deleteButton.SetDynamicResource(VisualElement.StyleProperty, "ParentPrimaryButton");
            deleteButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.DeleteQuestion", source: this));
            deleteButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
            buttonGrid.Children.Add(deleteButton);

            // The button strip's row was set at creation, so it lands in the third row.
            questionGrid.Children.Add(buttonGrid);
            return questionGrid;
        }
    }
}
