/*
 * Builds, in code, the editing view for a numeric question: a one-column grid with labelled
 * editors for the question text, minimum value and maximum value, then a row holding Save and
 * Delete buttons. The editors and button parameters bind to whatever binding context the returned
 * grid inherits, while the button commands come from the page's own BindingContext. Each call
 * returns a new grid with its own name scope.
 */
namespace Capture.Mobile.Views
{
	using Common;
	using Xamarin.Forms;
	using Xamarin.Forms.Internals;
	using Xamarin.Forms.Xaml;
	using Extensions;

	public partial class AddQuestion : CaptureBasePage<AddQuestionModel>
	{
		public object LoadDataTemplate()
		{
			// Seven rows: rows 0 to 5 alternate label and editor for text, minimum and maximum,
			// and row 6 holds the nested button grid.
			var grid = new Grid
			{
				Margin = new Thickness( 10, 0, 10, 0 ),
				RowDefinitions = 
                {
					new RowDefinition(),
					new RowDefinition(),
					new RowDefinition(),
					new RowDefinition(),
					new RowDefinition(),
					new RowDefinition(),
					new RowDefinition()
                },
				ColumnDefinitions =
                {
					new ColumnDefinition()
                }
			};

			// A fresh scope per grid keeps the three registered editor names from clashing when
			// several grids are built.
			var nameScope = new NameScope();
			NameScope.SetNameScope( grid, nameScope );

			#region 1

			// The translation is resolved once here with a null service provider, so the label
			// text is fixed when the grid is built.
			var qt = new Label()
			{
				Text = (string)( (IMarkupExtension)new TranslateExtension { Text = "Addyourquestiontext" } ).ProvideValue( null ),
				VerticalTextAlignment = TextAlignment.Center
			};
			// A dynamic resource looks the style up by key at runtime and reapplies it if that
			// resource changes.
			qt.SetDynamicResource( VisualElement.StyleProperty, "StandardDark" );
			Grid.SetRow( qt, 0 );
			Grid.SetColumn( qt, 0 );
			grid.Children.Add( qt );

			var qte = new Capture.Common.Controls.BorderedEditor();
			( (INameScope)nameScope ).RegisterName( "NumericQuestionEditor", qte );
			// With no Source, this binding resolves against the grid's inherited BindingContext,
			// so the item the grid is shown for supplies QuestionText.
			qte.SetBinding( Editor.TextProperty, new Binding { Path = "QuestionText" } );
			Grid.SetRow( qte, 1 );
			Grid.SetColumn( qte, 0 );
			grid.Children.Add( qte );

			#endregion

			#region 2

			var min = new Label()
			{
				Text = (string)( (IMarkupExtension)new TranslateExtension { Text = "MinValue" } ).ProvideValue( null ),
				VerticalTextAlignment = TextAlignment.Center
			};
			min.SetDynamicResource( VisualElement.StyleProperty, "StandardDark" );
			Grid.SetRow( min, 2 );
			Grid.SetColumn( min, 0 );
			grid.Children.Add( min );

			var minental = new Capture.Common.Controls.BorderedEditor()
			{
				WidthRequest = 50
			};
			( (INameScope)nameScope ).RegisterName( "NumericQuestionMinValue", minental );
			minental.SetBinding( Editor.TextProperty, new Binding { Path = "MinimumValue" } );
			Grid.SetRow( minental, 3 );
			Grid.SetColumn( minental, 0 );
			grid.Children.Add( minental );

			#endregion

			#region 3

			var max = new Label()
			{
				Text = (string)( (IMarkupExtension)new TranslateExtension { Text = "MaxValue" } ).ProvideValue( null ),
				VerticalTextAlignment = TextAlignment.Center
			};
			max.SetDynamicResource( VisualElement.StyleProperty, "StandardDark" );
			Grid.SetRow( max, 4 );
			Grid.SetColumn( max, 0 );
			grid.Children.Add( max );

			var maxental = new Capture.Common.Controls.BorderedEditor()
			{
				WidthRequest = 50
			};
			( (INameScope)nameScope ).RegisterName( "NumericQuestionMaxValue", maxental );
			maxental.SetBinding( Editor.TextProperty, new Binding { Path = "MaximumValue" } );
			Grid.SetRow( maxental, 5 );
			Grid.SetColumn( maxental, 0 );
			grid.Children.Add( maxental );

			#endregion

			#region Buttons

			// Column weights 2:3:3:2 split the width into ten parts, giving each button 30% and
			// leaving 20% empty on each side.
			var tableButtons = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition{ Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString( "*" )},
				},
				ColumnDefinitions =
				{
					new ColumnDefinition{ Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString( "2*" )},
					new ColumnDefinition{ Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString( "3*" )},
					new ColumnDefinition{ Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString( "3*" )},
					new ColumnDefinition{ Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString( "2*" )},
				}
			};
			Grid.SetRow( tableButtons, 6 );
			Grid.SetColumn( tableButtons, 0 );

			var btSave = new Button()
			{
				Text = "Save"
			};
			Grid.SetRow( btSave, 0 );
			Grid.SetColumn( btSave, 1 );
			btSave.SetDynamicResource( VisualElement.StyleProperty, "ParentPrimaryButton" );
			// Source = this takes the command from the page's BindingContext rather than from the
			// item bound to the grid.
			btSave.SetBinding( Button.CommandProperty, new Binding { Source = this, Path = "BindingContext.UpdateQuestion" } );
			// Path "." passes the grid's own binding context, so the command receives the question
			// being edited.
			btSave.SetBinding( Button.CommandParameterProperty, new Binding { Path = "." } );
			tableButtons.Children.Add( btSave );

			var btDelete = new Button()
			{
				Text = "Delete"
			};
			Grid.SetRow( btDelete, 0 );
			Grid.SetColumn( btDelete, 2 );
			btDelete.SetDynamicResource( VisualElement.StyleProperty, "ParentPrimaryButton" );
			// Like Save, the command comes from the page and the parameter is the question bound
			// to this grid.
			btDelete.SetBinding( Button.CommandProperty, new Binding { Source = this, Path = "BindingContext.DeleteQuestion" } );
			btDelete.SetBinding( Button.CommandParameterProperty, new Binding { Path = "." } );
			tableButtons.Children.Add( btDelete );

			grid.Children.Add( tableButtons );

			#endregion

			// The grid has no BindingContext of its own, so its bindings resolve only once one is
			// set or inherited.
			return grid;
		}
	}
}
