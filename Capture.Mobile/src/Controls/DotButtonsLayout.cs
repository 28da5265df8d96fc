/*
 * Builds a centred horizontal row of equal-sized, half-transparent dot buttons, numbering each by
 * position and linking it back to this row; the first dot starts fully opaque.
 */
using Xamarin.Forms;

namespace Capture.Mobile.Controls
{
    internal class DotButtonsLayout : StackLayout
    {
        public DotButton[] dots;

        public DotButtonsLayout(int dotCount, Color dotColor, int dotSize)
        {
            dots = new DotButton[dotCount];

            Orientation = StackOrientation.Horizontal;
            VerticalOptions = LayoutOptions.Center;
            HorizontalOptions = LayoutOptions.Center;

            for (var i = 0; i < dotCount; i++)
            {
                dots[i] = new DotButton { HeightRequest = dotSize, WidthRequest = dotSize, BackgroundColor = dotColor, Opacity = 0.5 };
                dots[i].index = i;
                dots[i].Layout1 = this;
                Children.Add(dots[i]);
            }

            // dotCount must be at least one, or this index is out of range.
            dots[0].Opacity = 1.0;
        }
    }
}
