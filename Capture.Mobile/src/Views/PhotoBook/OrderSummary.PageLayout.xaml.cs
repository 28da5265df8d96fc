/*
 * Builds the order summary page in code: a loading panel bound to Loading, then a scrolling column
 * with the header, column headings, a StackList of order lines, totals, the shipping address and
 * two buttons. All data comes by binding from the binding context. The heading, order line and
 * totals grids share 25/25/20/20/20 star widths, so the figures line up.
 */
using Capture.Common.Controls;
using Capture.Mobile.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Capture.Mobile.Views.PhotoBook
{
	public partial class OrderSummary : Common.CaptureBasePage<OrderSummaryModel>
	{
		private StackLayout SlOrderSummaryList;
		private StackList ListOrderSummary;

		private void InitializeComponent()
		{
			SetDynamicResource(VisualElement.BackgroundColorProperty, "LightBackgroundColor");

			var rootLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = new OnIdiom<Thickness> { Phone = new Thickness(10), Tablet = new Thickness(25) }
			};

			// Loading panel
			var loadingLayout = new StackLayout();
			loadingLayout.SetBinding(VisualElement.IsVisibleProperty, "Loading");

			var pleaseWaitLabel = new Label
			{
				Text = Translate("Pleasewait"),
				Margin = new Thickness(0, 0, 0, 10)
			};
			pleaseWaitLabel.SetDynamicResource(VisualElement.StyleProperty, "Standard");
			loadingLayout.Children.Add(pleaseWaitLabel);

			loadingLayout.Children.Add(new ActivityIndicator
			{
				Color = Color.Black,
				Margin = new Thickness(0, 15, 0, 5),
				WidthRequest = 100,
				IsRunning = true
			});
			rootLayout.Children.Add(loadingLayout);

			var scrollView = new ScrollView();

			SlOrderSummaryList = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			SlOrderSummaryList.SetDynamicResource(VisualElement.BackgroundColorProperty, "Secondary");

			// Page header
			var headerLayout = new StackLayout { Padding = new Thickness(10) };
			headerLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "HeaderBackground");
			var headerLabel = new Label { Text = Translate("OrderSummary") };
			headerLabel.SetDynamicResource(VisualElement.StyleProperty, "PageHeader");
			headerLayout.Children.Add(headerLabel);
			SlOrderSummaryList.Children.Add(headerLayout);

			// Column headers
			var columnHeaderLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(5)
			};
			var columnHeaderGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(10)
			};
			columnHeaderGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "HeaderBackground");
			columnHeaderGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30, GridUnitType.Star) });
			columnHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) });
			columnHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) });
			columnHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });
			columnHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });
			columnHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });

			var memberLabel = CreateGridLabel("ListItemHeader", 0, 0);
			memberLabel.Text = Translate("Member");
			columnHeaderGrid.Children.Add(memberLabel);

			var titleLabel = CreateGridLabel("ListItemHeader", 1, 0);
			titleLabel.Text = Translate("Title");
			columnHeaderGrid.Children.Add(titleLabel);

			var bookLabel = CreateGridLabel("ListItemHeader", 2, 0);
			bookLabel.Text = Translate("Book");
			columnHeaderGrid.Children.Add(bookLabel);

			var extraPagesLabel = CreateGridLabel("ListItemHeader", 3, 0);
			extraPagesLabel.Text = Translate("ExtraPages");
			columnHeaderGrid.Children.Add(extraPagesLabel);

			var totalHeaderLabel = CreateGridLabel("ListItemHeader", 4, 0);
			totalHeaderLabel.Text = Translate("Total");
			columnHeaderGrid.Children.Add(totalHeaderLabel);

			columnHeaderLayout.Children.Add(columnHeaderGrid);
			SlOrderSummaryList.Children.Add(columnHeaderLayout);

			// Order lines
			ListOrderSummary = new StackList
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			ListOrderSummary.SetBinding(StackList.ItemsSourceProperty, "OrderSummaryList");
			ListOrderSummary.SetValue(StackList.SeparatorVisibleProperty, true);
			ListOrderSummary.SetValue(StackList.ItemTemplateProperty, new DataTemplate(CreateOrderSummaryItem));
			SlOrderSummaryList.Children.Add(ListOrderSummary);

			// Totals
			var totalsLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(10),
				HeightRequest = 150
			};
			var totalsGrid = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand };
			totalsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25, GridUnitType.Star) });
			totalsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25, GridUnitType.Star) });
			totalsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25, GridUnitType.Star) });
			totalsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25, GridUnitType.Star) });
			totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) });
			totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) });
			totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });
			totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });
			totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });

			var shippingLabel = CreateGridLabel("ListItemText", 0, 0);
			shippingLabel.Text = Translate("Shipping");
			totalsGrid.Children.Add(shippingLabel);

			var deliveryFeeLabel = CreateGridLabel("ListItemText", 4, 0);
			deliveryFeeLabel.SetBinding(Label.TextProperty, new Binding("DeliveryFee", stringFormat: "£{0:N}"));
			totalsGrid.Children.Add(deliveryFeeLabel);

			var subTotalTitleLabel = CreateGridLabel("ListItemText", 0, 1);
			subTotalTitleLabel.Text = Translate("SubTotal");
			totalsGrid.Children.Add(subTotalTitleLabel);

			var subTotalLabel = CreateGridLabel("ListItemText", 4, 1);
			subTotalLabel.SetBinding(Label.TextProperty, new Binding("SubTotal", stringFormat: "£{0:N}"));
			totalsGrid.Children.Add(subTotalLabel);

			var vatTitleLabel = CreateGridLabel("ListItemText", 0, 2);
			vatTitleLabel.Text = Translate("VAT");
			vatTitleLabel.VerticalOptions = LayoutOptions.Center;
			totalsGrid.Children.Add(vatTitleLabel);

			var vatLabel = CreateGridLabel("ListItemText", 4, 2);
			vatLabel.SetBinding(Label.TextProperty, new Binding("Vat", stringFormat: "£{0:N}"));
			totalsGrid.Children.Add(vatLabel);

			var totalTitleLabel = CreateGridLabel("ListItemText", 0, 3);
			totalTitleLabel.Text = Translate("Total");
			totalsGrid.Children.Add(totalTitleLabel);

			var totalLabel = CreateGridLabel("ListItemText", 4, 3);
			totalLabel.SetBinding(Label.TextProperty, new Binding("Total", stringFormat: "£{0:N}"));
			totalsGrid.Children.Add(totalLabel);

			totalsLayout.Children.Add(totalsGrid);
			SlOrderSummaryList.Children.Add(totalsLayout);

			// Shipping address
			var addressLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(10)
			};
			var addressHeaderLabel = new Label { Text = Translate("ShippingAddress") };
			addressHeaderLabel.SetDynamicResource(VisualElement.StyleProperty, "Header");
			addressLayout.Children.Add(addressHeaderLabel);

			addressLayout.Children.Add(CreateBoundLabel("FullName"));
			addressLayout.Children.Add(CreateBoundLabel("ShippingAddress.AddressLine1"));
			addressLayout.Children.Add(CreateBoundLabel("ShippingAddress.AddressLine2"));
			addressLayout.Children.Add(CreateBoundLabel("ShippingAddress.AddressCity"));
			addressLayout.Children.Add(CreateBoundLabel("ShippingAddress.AddressState"));
			addressLayout.Children.Add(CreateBoundLabel("ShippingAddress.AddressCountry"));
			addressLayout.Children.Add(CreateBoundLabel("ShippingAddress.AddressPostalCode"));
			SlOrderSummaryList.Children.Add(addressLayout);

			// Buttons
			var buttonLayout = new StackLayout { Padding = new Thickness(5) };

			var payButton = new ButtonWithBusyIndicator
			{
				Margin = new Thickness(0, 0, 0, 10)
			};
			payButton.SetValue(ButtonWithBusyIndicator.BtnTextProperty, "Pay");
			payButton.SetDynamicResource(ButtonWithBusyIndicator.BtnStyleProperty, "ParentButton");
			payButton.SetBinding(VisualElement.IsVisibleProperty, "IsPayCommandVisible");
			payButton.SetBinding(ButtonWithBusyIndicator.ShowLoadingProperty, "ShowLoadingPayment");
			payButton.SetBinding(ButtonWithBusyIndicator.BtnClickProperty, "PayCommand");
			payButton.SetDynamicResource(ButtonWithBusyIndicator.BusyIndicatorColorProperty, "Primary");
			buttonLayout.Children.Add(payButton);

			var photoBooksButton = new ButtonWithBusyIndicator
			{
				Margin = new Thickness(0, 0, 0, 10)
			};
			photoBooksButton.BtnText = Translate("PhotoBooks");
			photoBooksButton.SetDynamicResource(ButtonWithBusyIndicator.BtnStyleProperty, "PrimaryButton");
			photoBooksButton.SetBinding(ButtonWithBusyIndicator.ShowLoadingProperty, "ShowLoading");
			photoBooksButton.SetBinding(ButtonWithBusyIndicator.BtnClickProperty, "PhotobooksCommand");
			photoBooksButton.SetDynamicResource(ButtonWithBusyIndicator.BusyIndicatorColorProperty, "Primary");
			buttonLayout.Children.Add(photoBooksButton);

			SlOrderSummaryList.Children.Add(buttonLayout);

			scrollView.Content = SlOrderSummaryList;
			rootLayout.Children.Add(scrollView);

			Content = rootLayout;
		}

		/// <summary>
		/// Sets the row and column only as attached properties, so the caller must still add the
		/// label to a grid's Children.
		/// </summary>
		private static Label CreateGridLabel(string styleKey, int column, int row)
		{
			var label = new Label
			{
				VerticalOptions = LayoutOptions.StartAndExpand,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalTextAlignment = TextAlignment.Center
			};
			label.SetDynamicResource(VisualElement.StyleProperty, styleKey);
			Grid.SetColumn(label, column);
			Grid.SetRow(label, row);
			return label;
		}

		/// <summary>
		/// One order line: child, book title, book price, extra pages price and line total.
		/// </summary>
		private static object CreateOrderSummaryItem()
		{
			var grid = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand, Padding = new Thickness(5) };
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });

			string[] paths = { "ChildName", "Title", "BookPrice", "ExtraPagesPrice", "TotalPrice" };
			for (int column = 0; column < paths.Length; column++)
			{
				var label = CreateGridLabel("ListItemText", column, 0);
				// Columns 0 and 1 are plain text; columns 2 to 4 are prices, shown in pounds with
				// N format, e.g. 12.5 becomes £12.50 in an English culture.
				label.SetBinding(Label.TextProperty, new Binding(paths[column], stringFormat: column < 2 ? null : "£{0:N}"));
				grid.Children.Add(label);
			}
			return grid;
		}

		private static Label CreateBoundLabel(string path)
		{
			var label = new Label();
			label.SetDynamicResource(VisualElement.StyleProperty, "ListItemText");
			label.SetBinding(Label.TextProperty, path);
			return label;
		}

		private static string Translate(string key)
		{
			// Calls the translation markup extension directly with a null service provider and
			// casts its result to string.
			return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
		}
	}
}
