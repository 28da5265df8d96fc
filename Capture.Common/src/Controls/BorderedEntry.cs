using Xamarin.Forms;

namespace Capture.Common.Controls
{
    /// <summary>
    /// Behaves as a plain Entry, with RequestedText to set its text from a binding.
    /// </summary>
    public class BorderedEntry : Entry
    {
        /// <summary>
        /// Text requested by the page model; each new value replaces the entry's Text.
        /// </summary>
        public static readonly BindableProperty RequestedTextProperty =
            BindableProperty.Create("RequestedText", typeof(string), typeof(BorderedEntry), null,
                propertyChanged: (b, o, n) => ((BorderedEntry)b).Text = (string)n);

        public string RequestedText
        {
            get { return (string)GetValue(RequestedTextProperty); }
            set { SetValue(RequestedTextProperty, value); }
        }

        public BorderedEntry()
		{
		}
	}
}
