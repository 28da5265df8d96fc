using Xamarin.Forms;

namespace Capture.Common.Controls
{
    /// <summary>
    /// Round action button; the platform renderer fills it with ButtonColor.
    /// </summary>
    public class FloatingActionButton : Button
    {
        public static readonly BindableProperty ButtonColorProperty =
            BindableProperty.Create("ButtonColor", typeof(Color), typeof(FloatingActionButton), Color.Default);

        public Color ButtonColor
        {
            get { return (Color)GetValue(ButtonColorProperty); }
            set { SetValue(ButtonColorProperty, value); }
        }
    }
}
