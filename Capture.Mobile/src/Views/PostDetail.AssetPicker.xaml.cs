/*
 * Tracks an asset index that opens the chosen post asset, and restores each focused picker's
 * earlier selection once another picker gains focus or the page disappears.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Capture.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PostDetail : Capture.Mobile.Common.CaptureBasePage<PostDetailModel>
	{
		public PostDetail()
		{
			InitializeComponent();
		}

		public static readonly BindableProperty SelectedAssestProperty =
					 BindableProperty.Create(nameof(SelectedAssest), typeof(int), typeof(int), default(int), propertyChanged: (BindableObject bindable, object oldValue, object newValue) =>
					 {
					 });

		public int SelectedAssest
		{
			get => (int)GetValue(SelectedAssestProperty);
			set
			{
				// Negative values are dropped; an index at or past the asset count is stored but
				// opens nothing, so with 3 assets, 2 opens and 3 does not.
				if (value >= 0)
				{
					SetValue(SelectedAssestProperty, value);
					if (value < this.Model.Post.W_Assets.Count())
						this.Model.OpenCommand.Execute(value);
				}
			}
		}

		object lastItem = null;
		Picker lastPicker = null;
		protected override void OnDisappearing()
		{
			if (lastPicker != null)
			{
				lastPicker.SelectedItem = lastItem;
				lastPicker = null;
				lastItem = null;
			}

			base.OnDisappearing();

		}

		private void Picker_Focused(object sender, FocusEventArgs e)
		{
			var p = sender as Picker;
			if (lastPicker == null)
			{
				lastPicker = p;
				lastItem = p.SelectedItem;
			}
			else
			{
				var last = lastPicker;
				// Copy the remembered item before the field is overwritten, so the previous picker
				// gets back its own earlier selection.
				var lastItem = this.lastItem;
				lastPicker = p;
				this.lastItem = p.SelectedItem;
				last.SelectedItem = lastItem;
			}

			p.IsEnabled = false;
			p.IsEnabled = true;
		}
	}
}
