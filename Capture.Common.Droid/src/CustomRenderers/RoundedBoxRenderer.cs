/*
 * Draws a RoundedBox on Android as a filled rounded rectangle in the element's background color.
 * OnElementChanged turns drawing on and requests a redraw. A change to CornerRadius also requests
 * a redraw. Draw paints the rounded rectangle itself, with a corner radius scaled from Forms units
 * to pixels.
 */
using Android.Content;
using Android.Graphics;
using Capture.Common.Controls;
using Capture.Common.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(RoundedBox), typeof(RoundedBoxRenderer))]
namespace Capture.Common.Droid.CustomRenderers
{
    public class RoundedBoxRenderer : BoxRenderer
    {
        public RoundedBoxRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<BoxView> e)
        {
            base.OnElementChanged(e);

            // The renderer is a view group, which by default skips its own drawing. This call
            // makes Android call Draw so the rounded shape appears.
            this.SetWillNotDraw(false);
            this.Invalidate();
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == RoundedBox.CornerRadiusProperty.PropertyName)
            { // invalidate, draw again
                this.Invalidate();
            }
        }

        /// <summary>
        /// The base Draw is not called, so only the rounded rectangle painted here appears for the
        /// box.
        /// </summary>
        public override void Draw(Canvas canvas)
        {
            var element = Element as RoundedBox;

            Rect rect = new Rect();
            Paint _paint = new Paint
            {
                Color = Element.BackgroundColor.ToAndroid(),
                AntiAlias = true
            };

            this.GetDrawingRect(rect);
            // Converts the radius to pixels using the ratio of pixel width to Forms width. With
            // 300 pixels, a width of 100 and CornerRadius 10, the radius is 30 pixels.
            float roundRadius = (float)(rect.Width() / element.Width * element.CornerRadius);
            canvas.DrawRoundRect(new RectF(rect), roundRadius, roundRadius, _paint);
        }
    }
}
