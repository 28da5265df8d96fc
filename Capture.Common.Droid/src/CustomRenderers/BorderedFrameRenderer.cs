/*
 * Draws a BorderedFrame on Android with a thin blue rounded outline over its normal content.
 * OnElementChanged clears the native padding. Draw lets the base frame paint itself first and then
 * strokes a 20-radius rounded rectangle over the full canvas. The outline is drawn on top of the
 * content on every draw pass.
 */
using Android.Content;
using Android.Graphics;
using Capture.Common.Controls;
using Capture.Common.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(BorderedFrame), typeof(BorderedFrameRenderer))]
namespace Capture.Common.Droid.CustomRenderers
{
    public class BorderedFrameRenderer : FrameRenderer
    {
        public BorderedFrameRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Frame> e)
        {
            base.OnElementChanged(e);

            // Zero native padding lets the child content reach the edges of the frame, under the
            // outline drawn in Draw.
            this.SetPadding(0, 0, 0, 0);
        }

        public override void Draw(Canvas canvas)
        {
            // The base content is painted first, so the outline painted after it stays visible on
            // top.
            base.Draw(canvas);

            //Draw outline with width = 1 pixel
            DrawOutline(canvas, canvas.Width, canvas.Height, 20);
        }

        /// <summary>
        /// Builds a rounded-rectangle path the size of the canvas and strokes it. Each native
        /// Paint, Path and RectF created here is disposed when the using block ends, once per draw.
        /// </summary>
        private void DrawOutline(Canvas canvas, int width, int height, float cornerRadius)
        {
            using (Paint strokePaint = new Paint { AntiAlias = true })
            using (Path strokePath = new Path())
            using (Path.Direction direction = Path.Direction.Cw)
            using (Paint.Style style = Paint.Style.Stroke)
            using (RectF rect = new RectF(0, 0, width, height))
            {
                // The same radius is used on both axes, so the corners are circular arcs. A stroke
                // is centred on its path, so the half of the line outside the canvas edge can be
                // clipped.
                float rx = cornerRadius;
                float ry = cornerRadius;
                strokePath.AddRoundRect(rect, rx, ry, direction);

                strokePaint.StrokeWidth = 1;
                strokePaint.SetStyle(style);
                strokePaint.Color = Android.Graphics.Color.ParseColor("#0197FF");
                canvas.DrawPath(strokePath, strokePaint);

            }
        }
    }
}
