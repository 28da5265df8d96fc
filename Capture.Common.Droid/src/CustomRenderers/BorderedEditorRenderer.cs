/*
 * Gives a BorderedEditor on Android a rounded outline and the element's own padding.
 * OnElementChanged lets the base renderer create the native control first. It then replaces the
 * control's background with a GradientDrawable whose stroke color depends on the element's text
 * color. Plain text input also gets word capitalisation.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Capture.Common.Controls;
using Capture.Common.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(BorderedEditor), typeof(BorderedEditorRenderer))]
namespace Capture.Common.Droid.CustomRenderers
{
    public class BorderedEditorRenderer : EditorRenderer
    {
        public BorderedEditorRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                GradientDrawable gradientDrawable = new GradientDrawable();
                gradientDrawable.SetCornerRadius(20f);

                // Only text that is exactly white gets a white stroke. Any other text color, or a
                // null new element, gets the blue stroke.
                if (e.NewElement?.TextColor == Xamarin.Forms.Color.White)
                {
                    gradientDrawable.SetStroke(1, Color.White.ToAndroid());
                }
                else
                {
                    gradientDrawable.SetStroke(1, Color.FromHex("#0197FF").ToAndroid());
                }

                // The drawable replaces the background that the base renderer gave the control, so
                // the outline becomes the only frame drawn.
                Control.SetBackground(gradientDrawable);
                if (Control.InputType == Android.Text.InputTypes.ClassText)
                {
                    Control.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextFlagCapWords;
                }

                BorderedEditor view = e.NewElement as BorderedEditor;

                // The Forms padding values are cast to int, so fractions are dropped. A Left of
                // 10.7 becomes 10 pixels.
                Control.SetPadding((int)view.Padding.Left, (int)view.Padding.Top, (int)view.Padding.Right, (int)view.Padding.Bottom);
            }
        }
    }
}
