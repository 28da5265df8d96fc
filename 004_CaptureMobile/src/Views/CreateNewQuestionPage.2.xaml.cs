using Capture.Common.Controls;
using Capture.Mobile.Common;
using Capture.Mobile.Extensions;
using WELVOTO.Mobile.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Capture.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CreateNewQuestionPage : CaptureBasePage<CreateNewQuestionPageModel>
	{
		/// <summary>
		/// Builds the page in code, registering each question template both by key and on the
		/// selector.
		/// </summary>
		private void InitializeComponent()
		{
			var freeformTemplate = new DataTemplate(CreateFreeformTemplate);
			var numericTemplate = new DataTemplate(CreateNumericTemplate);
			var multipleChoiceTemplate = new DataTemplate(CreateMultipleChoiceTemplate);
			var multipleSelectTemplate = new DataTemplate(CreateMultipleSelectTemplate);
			var yesNoTemplate = new DataTemplate(CreateYesNoTemplate);

			Resources = new ResourceDictionary
			{
				{ "FreeformTemplate", freeformTemplate },
				{ "NumericTemplate", numericTemplate },
				{ "MultipleChoiceTemplate", multipleChoiceTemplate },
				{ "MultipleSelectTemplate", multipleSelectTemplate },
				{ "YesNoTemplate", yesNoTemplate },
				{
					"templateSelector", new QuestionSummaryTemplateSelector
					{
						FreeformTemplate = freeformTemplate,
						NumericTemplate = numericTemplate,
						MultipleChoiceTemplate = multipleChoiceTemplate,
						MultipleSelectTemplate = multipleSelectTemplate,
						YesNoTemplate = yesNoTemplate
					}
				}
			};

			Padding = new OnIdiom<Thickness> { Phone = new Thickness(5), Tablet = new Thickness(15) };

			var root = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			root.SetDynamicResource(VisualElement.BackgroundColorProperty, "Secondary");

			var header = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness(5)
			};
			header.SetDynamicResource(VisualElement.BackgroundColorProperty, "HeaderBackgroundbarColour");

			var title = new Label { Text = Translate("ComposeMessage") };
			title.SetDynamicResource(VisualElement.StyleProperty, "Title");
			header.Children.Add(title);
			root.Children.Add(header);

			var form = new StackLayout { VerticalOptions = LayoutOptions.StartAndExpand };

			To = new BorderedEntry
			{
				Placeholder = Translate("To"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0, 0, 0, 5),
				FontSize = new OnIdiom<double> { Phone = 10, Tablet = 15 }
			};
			To.SetDynamicResource(Entry.TextColorProperty, "NavBarBlue");
			To.Focused += OnToFocused;
			To.Unfocused += OnToUnfocused;
			form.Children.Add(To);

			Subject = new BorderedEntry
			{
				Placeholder = Translate("Subject"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0, 0, 0, 5),
				VerticalOptions = LayoutOptions.Center,
				FontSize = new OnIdiom<double> { Phone = 10, Tablet = 15 }
			};
			Subject.SetDynamicResource(Entry.TextColorProperty, "NavBarBlue");
			Subject.Focused += OnSubjectFocused;
			Subject.Unfocused += OnSubjectUnfocused;
			form.Children.Add(Subject);

			Message = new BorderedEditor
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				FontSize = new OnIdiom<double> { Phone = 10, Tablet = 15 },
				HeightRequest = new OnIdiom<double> { Phone = 80, Tablet = 250 }
			};
			Message.SetValue(BorderedEditor.PaddingProperty, new Thickness(5, 5, 0, 5));
			Message.Focused += OnBodyFocused;
			Message.Unfocused += OnBodyUnfocused;
			form.Children.Add(Message);
			root.Children.Add(form);

			var lists = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand };
			lists.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColour");

			LstFile = new ListView
			{
				HasUnevenRows = true,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HeightRequest = 250,
				ItemTemplate = new DataTemplate(CreateFileTemplate)
			};
			LstFile.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "FilesList");
			LstFile.SetBinding(VisualElement.IsVisibleProperty, "IsFileListVisible");
			lists.Children.Add(LstFile);

			QuestionsList = new ListView
			{
				HasUnevenRows = true,
				SeparatorVisibility = SeparatorVisibility.None,
				VerticalOptions = LayoutOptions.FillAndExpand,
				ItemTemplate = new DataTemplate(CreateQuestionTemplate)
			};
			QuestionsList.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "QuestionsList");
			lists.Children.Add(QuestionsList);
			root.Children.Add(lists);

			var buttons = new Grid { Margin = new Thickness(0, 0, 0, 10) };
			buttons.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
			buttons.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
			buttons.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(7, GridUnitType.Star) });
			buttons.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			buttons.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

			var addQuestionButton = new ButtonWithBusyIndicator
			{
				BtnText = Translate("AddQuestion"),
				VerticalOptions = LayoutOptions.Center
			};
			addQuestionButton.SetDynamicResource(ButtonWithBusyIndicator.BtnStyleProperty, "ParentButton");
			addQuestionButton.SetBinding(ButtonWithBusyIndicator.BtnClickProperty, "AddQuestion");
			buttons.Children.Add(addQuestionButton, 0, 0);

			var sendButton = new ButtonWithBusyIndicator
			{
				BtnText = Translate("Send"),
				VerticalOptions = LayoutOptions.Center
			};
			sendButton.SetDynamicResource(ButtonWithBusyIndicator.BtnStyleProperty, "ParentPrimaryButton");
			sendButton.SetBinding(ButtonWithBusyIndicator.BtnClickProperty, "SendMessage");
			buttons.Children.Add(sendButton, 1, 0);

			var previewButton = new ButtonWithBusyIndicator
			{
				BtnText = Translate("Preview"),
				VerticalOptions = LayoutOptions.Center
			};
			previewButton.SetDynamicResource(ButtonWithBusyIndicator.BtnStyleProperty, "ParentButton");
			previewButton.SetBinding(ButtonWithBusyIndicator.BtnClickProperty, "PreviewQuestion");
			buttons.Children.Add(previewButton, 2, 0);

			root.Children.Add(buttons);

			Content = root;
		}

		private static string Translate(string key)
		{
			// ProvideValue receives a null service provider, so this only works while
			// TranslateExtension never reads it.
			return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
		}
	}
}
