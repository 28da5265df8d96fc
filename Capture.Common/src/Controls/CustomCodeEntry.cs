using System.Windows.Input;
using Xamarin.Forms;

namespace Capture.Common.Controls
{
    /// <summary>
    /// Entry drawn with a BorderColor outline. OnUnFocussed runs with the text when the entry loses
    /// focus.
    /// </summary>
    public class CustomCodeEntry : Entry
    {
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create("BorderColor", typeof(Color), typeof(CustomCodeEntry), Color.Default);

        public static readonly BindableProperty OnUnFocussedProperty =
            BindableProperty.Create("OnUnFocussed", typeof(ICommand), typeof(CustomCodeEntry));

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public ICommand OnUnFocussed
        {
            get { return (ICommand)GetValue(OnUnFocussedProperty); }
            set { SetValue(OnUnFocussedProperty, value); }
        }

        public CustomCodeEntry()
        {
            // Runs on every loss of focus, whether or not the text was edited; the command gets
            // the current text, which may be null, and CanExecute is never checked.
            Unfocused += (sender, e) => OnUnFocussed?.Execute(Text);
        }
    }
}
