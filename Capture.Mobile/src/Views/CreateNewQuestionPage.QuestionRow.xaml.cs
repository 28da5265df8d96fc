/*
 * Builds the row template for the page's question list, where each row shows the question text
 * beside an Edit button. The button's click binding reaches EditQuestion on the page's binding
 * context, while its parameter comes from the row's own question item.
 */
using Capture.Common.Controls;
using Capture.Mobile.Common;
using Capture.Mobile.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Capture.Mobile.Views
{
    public partial class CreateNewQuestionPage : CaptureBasePage<CreateNewQuestionPageModel>
    {
        private DataTemplate CreateQuestionItemTemplate()
        {
            // The factory lambda runs for each created cell, so each row gets its own grid, label
            // and button.
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                // Star widths 8 and 2 split the row 80/20 between text and button.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });

                var questionLabel = new Label();
                questionLabel.SetDynamicResource(VisualElement.StyleProperty, "TimeLineItem");
                Grid.SetRow(questionLabel, 0);
                Grid.SetColumn(questionLabel, 0);
                questionLabel.SetBinding(Label.TextProperty, "QuestionText");
                questionLabel.Margin = new Thickness(0, 0, 0, 10);
                questionLabel.VerticalTextAlignment = TextAlignment.Center;
                grid.Children.Add(questionLabel);

                var editButton = new ButtonWithBusyIndicator();
                Grid.SetRow(editButton, 0);
                Grid.SetColumn(editButton, 1);
                editButton.SetValue(ButtonWithBusyIndicator.BtnTextProperty, "Edit");
                editButton.SetDynamicResource(ButtonWithBusyIndicator.BtnStyleProperty, "ParentPrimaryButton");
                editButton.Margin = new Thickness(0, 0, 0, 10);
                // The source is the page, because the row's BindingContext is the question item,
                // not the page's context that holds EditQuestion.
                editButton.SetBinding(
                    ButtonWithBusyIndicator.BtnClickProperty,
                    new Binding("BindingContext.EditQuestion", source: this));
                // Resolved against the row item, so each button passes its own question's id.
                editButton.SetBinding(ButtonWithBusyIndicator.BtnParamProperty, ".QuestionId");
                grid.Children.Add(editButton);

                return new ViewCell { View = grid };
            });
        }
    }
}
