/*
 * Builds a card for writing one question and its choices, tied by binding paths to the page's
 * model. The editor and the choice list bind to QuestionText and Options. The three buttons find
 * their commands on the page's own BindingContext. Each button also passes its inherited binding
 * context as the command parameter.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Capture.Common.Controls;
using Capture.Mobile.Controls;
using Capture.Mobile.Common;

namespace Capture.Mobile.Views
{
	public partial class AddQuestion : CaptureBasePage<AddQuestionModel>
	{
		private View CreateQuestionView()
		{
			var questionLabel = new Label { Text = "Add your question text" };
			// A dynamic resource makes the label pick up the "StandardDark" style from resources
			// at runtime, and again whenever that resource is replaced.
			questionLabel.SetDynamicResource(VisualElement.StyleProperty, "StandardDark");

			var questionEditor = new BorderedEditor();
			questionEditor.SetBinding(Editor.TextProperty, "QuestionText");

			var choicesLabel = new Label { Text = "Add your question choices" };
			choicesLabel.SetDynamicResource(VisualElement.StyleProperty, "StandardDark");

			var choicesList = new StackList();
			choicesList.SetBinding(StackList.ItemsSourceProperty, "Options");
			// The template builds a new row for each item in Options, and the row inherits that
			// item as its binding context, so "OptionText" resolves against the choice.
			choicesList.SetValue(StackList.ItemTemplateProperty, new DataTemplate(() => {
				var choiceEntry = new Entry();
				// Each entry edits its choice's OptionText; the check box in each row has no
				// binding, so its state is never stored.
				choiceEntry.SetBinding(Entry.TextProperty, "OptionText");
				return new StackLayout{
					Children = {
						new CheckBox { IsChecked = false},
						choiceEntry
					}
				};
			}));

			var newChoiceButton = new Button { Text = "New Choice" };
			newChoiceButton.SetDynamicResource(VisualElement.StyleProperty, "ParentPrimaryButton");
			// Setting the source to the page makes the command path start from the page's
			// BindingContext rather than from the button's inherited context. The "." parameter
			// sends the button's inherited context to the command.
			newChoiceButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.AddChoice", source: this));
			newChoiceButton.SetBinding(Button.CommandParameterProperty, ".");
			// The column weights 2:3:3:2 give the middle columns 30% of the width each. New Choice
			// spans both middle columns on the top row, and Save and Delete sit beneath it in
			// columns 1 and 2.
			Grid.SetRow(newChoiceButton, 0);
			Grid.SetColumn(newChoiceButton, 1);
			Grid.SetColumnSpan(newChoiceButton, 2);

			var saveButton = new Button { Text = "Save" };
			saveButton.SetDynamicResource(VisualElement.StyleProperty, "ParentPrimaryButton");
			saveButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.UpdateQuestion", source: this));
			saveButton.SetBinding(Button.CommandParameterProperty, ".");
			Grid.SetRow(saveButton, 1);
			Grid.SetColumn(saveButton, 1);

			var deleteButton = new Button { Text = "Delete" };
			deleteButton.SetDynamicResource(VisualElement.StyleProperty, "ParentPrimaryButton");
			deleteButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.DeleteQuestion", source: this));
			deleteButton.SetBinding(Button.CommandParameterProperty, ".");
			Grid.SetRow(deleteButton, 1);
			Grid.SetColumn(deleteButton, 2);

			return new CardView
			{
				Content = new StackLayout
				{
					Padding = new Thickness(5),
					Children =
					{
						questionLabel,
						questionEditor,
						choicesLabel,
						new ScrollView { Content = choicesList },
						new Grid
						{
							RowDefinitions =
							{
								new RowDefinition{ Height = new GridLength(1, GridUnitType.Star) },
								new RowDefinition{ Height = new GridLength(1, GridUnitType.Star) },
							},
							ColumnDefinitions =
							{
								new ColumnDefinition{ Width = new GridLength(2, GridUnitType.Star) },
								new ColumnDefinition{ Width = new GridLength(3, GridUnitType.Star) },
								new ColumnDefinition{ Width = new GridLength(3, GridUnitType.Star) },
								new ColumnDefinition{ Width = new GridLength(2, GridUnitType.Star) },
							},
							Children =
							{
								newChoiceButton,
								saveButton,
								deleteButton
							}
						}
					}
				}
			};
		}
	}
}
