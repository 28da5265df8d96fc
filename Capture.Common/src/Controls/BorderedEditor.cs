/*
 * Editor that adds a bindable Padding value and a RequestedText property through which a binding
 * can push new text into the editor.
 */
using Xamarin.Forms;
using System.Runtime.CompilerServices;


namespace Capture.Common.Controls
{
	public class BorderedEditor : Editor
	{
		/// <summary>
		/// Compared by value: the setter returns early when the new Thickness equals the current
		/// one.
		/// </summary>
		public static readonly BindableProperty PaddingProperty =
			BindableProperty.Create("Padding", typeof(Thickness), typeof(BorderedEditor), defaultValue: new Thickness(), defaultBindingMode: BindingMode.OneWay);

		public Thickness Padding
		{
			get { return (Thickness)GetValue(PaddingProperty); }
			set
			{
				if (Padding == value)
					return;

				SetValue(PaddingProperty, value);
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Text requested by the page model; each new value replaces the editor's Text.
		/// </summary>
		public static readonly BindableProperty RequestedTextProperty =
			BindableProperty.Create("RequestedText", typeof(string), typeof(BorderedEditor), null,
				propertyChanged: (b, o, n) => ((BorderedEditor)b).Text = (string)n);

		public string RequestedText
		{
			get { return (string)GetValue(RequestedTextProperty); }
			set { SetValue(RequestedTextProperty, value); }
		}

		public BorderedEditor()
		{
		}


	}
}
