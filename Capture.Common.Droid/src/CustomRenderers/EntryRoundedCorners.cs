/*
 * Registers a renderer for the plain Xamarin.Forms Entry, so Entry types with no more specific
 * registration get a pill-shaped outline on Android. OnElementChanged uses a white stroke for
 * white text and a blue stroke otherwise. It adds word capitalisation to plain text input and
 * applies fixed padding.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Capture.Common.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Entry), typeof(EntryRoundedCorners))]
namespace Capture.Common.Droid.CustomRenderers
{
    public class EntryRoundedCorners : EntryRenderer
    {
        public EntryRoundedCorners(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                GradientDrawable gradientDrawable = new GradientDrawable();
                gradientDrawable.SetCornerRadius(150f);

                // With a null new element, the null-conditional check fails and the blue stroke is
                // used.
                if (e.NewElement?.TextColor == Xamarin.Forms.Color.White)
                {
                    gradientDrawable.SetStroke(1, Color.White.ToAndroid());
                }
                else
                {
                    gradientDrawable.SetStroke(1, Color.FromHex("#0197FF").ToAndroid());
                }

                Control.SetBackground(gradientDrawable);
                // Numeric, password and other classed inputs fail this equality test and keep
                // their flags.
                if (Control.InputType == Android.Text.InputTypes.ClassText)
                {
                    Control.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextFlagCapWords;
                }

                // 20 pixels on the left and 15 elsewhere, the same as the bordered entry.
                Control.SetPadding(20, 15, 15, 15);
            }
        }
    }
}
