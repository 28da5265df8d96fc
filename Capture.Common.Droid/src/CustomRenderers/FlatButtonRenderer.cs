/*
 * Keeps the text of a FlatButton on Android in its own case and sets fixed padding by device type.
 * OnElementChanged turns off all-caps and pads the button. OnDraw turns all-caps off again on each
 * draw.
 */
using Android.Content;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Button = Xamarin.Forms.Button;
using Capture.Common.Controls;
using FlatButton = Capture.Common.Controls.FlatButton;
using Capture.Common.Droid.CustomRenderers;

[assembly: ExportRenderer(typeof(FlatButton), typeof(FlatButtonRenderer))]
namespace Capture.Common.Droid.CustomRenderers
{
    public class FlatButtonRenderer: ButtonRenderer
    {
        public FlatButtonRenderer(Context context) : base(context)
        {

        }

        protected override void OnDraw(Canvas canvas)
        {
            // The base drawing runs first. All-caps is then switched off again, so the text keeps
            // its typed case even if it was re-enabled after creation.
            base.OnDraw(canvas);

            if (Control != null)
            {
                Control.SetAllCaps(false);
            }
        }
        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.SetAllCaps(false);

                // Tablets get 25 pixels of padding on each side and other idioms get 20.
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    Control.SetPadding(25, 25, 25, 25);
                }
                else
                {
                    Control.SetPadding(20, 20, 20, 20);
                }
            }
        }
    }
}
