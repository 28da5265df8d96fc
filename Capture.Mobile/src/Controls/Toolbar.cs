/*
 * Builds a fixed header bar: a grid with one row 60 high and three columns. The outer columns
 * share the leftover width equally, and the middle one is fixed at 50. The header bar holds a
 * "Hello" label on the left, an image in the centre and the same image at the right edge. The grid
 * sits inside a red box 100 high, which leaves 40 below the row. It has no properties or events,
 * so everything it shows is set in the constructor.
 */
using Xamarin.Forms;

namespace Capture.Mobile.Controls
{
    public class Toolbar : ContentView
	{
        public Toolbar()
        {

            var placeDetailView = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition
                    {
                        Height = new GridLength(60, GridUnitType.Absolute)
                    }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition
                    {
                        // On a screen 360 wide, the star columns get 155 each around the 50-wide
                        // middle.
                        Width = new GridLength(1, GridUnitType.Star)
                    },
                    new ColumnDefinition
                    {
                        Width = new GridLength(50, GridUnitType.Absolute)
                    },
                    new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Star)
                    }
                },
                Children =
                {
                    {new Label(){Text="Hello",HorizontalOptions = LayoutOptions.Start },0,0 },
                    {
                        new Image {
                             // FromResource loads an image built into the assembly, so the name
                             // must match the image's resource id.
                             Source = ImageSource.FromResource("achievmentgreen.png"),
                            HorizontalOptions = LayoutOptions.Center

                        },1,0
                    },
                    {
                        new Image {
                             // The same image as the centre one, placed at the right end of the
                             // third column.
                             Source = ImageSource.FromResource("achievmentgreen.png"),
                            HorizontalOptions = LayoutOptions.End

                        },2,0
                    },
                 
                }
            };


            Content = new ContentView()
            {
                Content = placeDetailView,
                HeightRequest = 100,
                BackgroundColor = Color.Red
            };
        }
	}
}
