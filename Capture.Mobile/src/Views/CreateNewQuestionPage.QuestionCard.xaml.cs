/*
 * Builds the item template for a question card: a two-column grid whose left column stacks a
 * prompt label, an editor bound to the question text, a list of editors bound to each option's
 * text and a new-choice button, with a save button to its right. Both buttons take their commands
 * from the BindingContext of the element named CreateNewQuestion and pass the question item as the
 * parameter. Labels and button texts come from Translate, which looks up keys through the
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
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CreateNewQuestionPage : CaptureBasePage<CreateNewQuestionPageModel>
	{
		private DataTemplate CreateQuestionCardTemplate()
		{
			// The factory runs for each card, so every card gets its own controls and bindings.
			return new DataTemplate(() =>
			{
				var grid = new Grid
				{
					Padding = new Thickness(10)
				};
				// One row only, so the content and the save button sit side by side in the two
				// columns.
				grid.RowDefinitions.Add(new RowDefinition());
				grid.ColumnDefinitions.Add(new ColumnDefinition());
				grid.ColumnDefinitions.Add(new ColumnDefinition());

				var content = new StackLayout();
				Grid.SetRow(content, 0);
				Grid.SetColumn(content, 0);

				content.Children.Add(new Label { Text = Translate("AddYouQuestionText") });

				var questionEditor = new BorderedEditor();
				questionEditor.SetBinding(Editor.TextProperty, "QuestionText");
				content.Children.Add(questionEditor);

				content.Children.Add(new Label { Text = Translate("AddYouQuestionChoices") });

				var options = new StackList();
				options.SetBinding(StackList.ItemsSourceProperty, "Options");
				// Each option item supplies the BindingContext for its own editor, which binds to
				// that option's OptionText.
				options.SetValue(StackList.ItemTemplateProperty, new DataTemplate(() =>
				{
					var optionEditor = new BorderedEditor();
					optionEditor.SetBinding(Editor.TextProperty, "OptionText");
					var optionLayout = new StackLayout();
					optionLayout.Children.Add(optionEditor);
					return optionLayout;
				}));
				content.Children.Add(options);

				var newChoiceButton = new Button { Text = Translate("NewChoice") };
				// The button's own BindingContext is the question, so the command comes from the
				// named element's BindingContext; if that name is absent, the page itself is
				// used.
				newChoiceButton.SetBinding(Button.CommandProperty,
					new Binding("BindingContext.AddChoice", source: this.FindByName<Element>("CreateNewQuestion") ?? this));
				// "." passes the whole question item, so AddChoice knows which question gets the
				// new choice.
				newChoiceButton.SetBinding(Button.CommandParameterProperty, ".");
				content.Children.Add(newChoiceButton);

				grid.Children.Add(content);

				var saveButton = new Button
				{
					Text = Translate("Save"),
					HorizontalOptions = LayoutOptions.End
				};
				saveButton.SetBinding(Button.CommandProperty,
					new Binding("BindingContext.UpdateQuestion", source: this.FindByName<Element>("CreateNewQuestion")));
				// Passes the card's question item to UpdateQuestion.
				saveButton.SetBinding(Button.CommandParameterProperty, ".");
				Grid.SetRow(saveButton, 0);
				Grid.SetColumn(saveButton, 1);
				grid.Children.Add(saveButton);

				return new CardView { Content = grid };
			});
		}

		private static string Translate(string key)
		{
			// Calls the markup extension's ProvideValue from code with no service provider and
			// casts the result to string.
			return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
		}
	}
}
