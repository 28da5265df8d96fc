/*
 * Builds the row template for itemised payment lines: a three-column grid with a description
 * entry, an amount entry and an X label that deletes the row. Each row binds by property name to
 * its binding context, and these names match ItemisedEntry's properties. Tapping X runs that
 * item's Delete command with its Id as the parameter.
 */
namespace Capture.Mobile.Views.Payments
{
	using System;
	using System.Windows.Input;

	using Xamarin.Forms;

	using Common;
	using Controls;

	using ViewModels;

	public partial class CreatePaymentRequest : CaptureBasePage<CreatePaymentRequestModel>
	{
		private static DataTemplate CreateItemisedEntryTemplate()
		{
			return new DataTemplate(() =>
			{
				var grid = new Grid();
				// Star widths split the row 70/25/5 in proportion, so the columns scale with the
				// available width instead of using fixed sizes.
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });

				var descriptionEntry = new Entry
				{
					Margin = new Thickness(0, 0, 0, 5),
					Placeholder = "Description",
					Keyboard = Keyboard.Text,
					TextColor = Color.Black
				};
				Grid.SetColumn(descriptionEntry, 0);
				descriptionEntry.SetBinding(Entry.TextProperty, "Description");
				grid.Children.Add(descriptionEntry);

				var amountEntry = new Entry
				{
					Margin = new Thickness(0, 0, 0, 5),
					Placeholder = "Amount",
					Keyboard = Keyboard.Numeric,
					HorizontalTextAlignment = TextAlignment.End,
					TextColor = Color.Black
				};
				Grid.SetColumn(amountEntry, 1);
				amountEntry.SetBinding(Entry.TextProperty, "Amount");
				grid.Children.Add(amountEntry);

				var deleteLayout = new StackLayout
				{
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Center,
					Padding = new Thickness(0, 0, 0, 5)
				};
				Grid.SetColumn(deleteLayout, 2);

				var deleteLabel = new Label { Text = "X" };
				// A dynamic resource keeps the label's style in step with runtime changes to the
				// "VerifyText" resource.
				deleteLabel.SetDynamicResource(VisualElement.StyleProperty, "VerifyText");

				var deleteTap = new TapGestureRecognizer();
				deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, "Delete");
				deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Id");
				deleteLabel.GestureRecognizers.Add(deleteTap);

				deleteLayout.Children.Add(deleteLabel);
				grid.Children.Add(deleteLayout);

				return grid;
			});
		}
	}

	public class ItemisedEntry
	{
		public Guid Id { get; set; }
		public string Description { get; set; }
		/// <summary>
		/// Amount is kept as text to match the Entry's Text binding, so no numeric parsing happens
		/// here.
		/// </summary>
		public string Amount { get; set; }
		public ICommand Delete { get; set; }
	}
}
