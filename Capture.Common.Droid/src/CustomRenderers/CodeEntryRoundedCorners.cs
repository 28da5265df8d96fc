/*
 * Styles a CodeEntry on Android as a white pill outline with wider letter spacing and even
 * padding. OnElementChanged applies this once, after the base renderer has created the native
 * control.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Capture.Common.Controls;
using Capture.Common.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CodeEntry), typeof(CodeEntryRoundedCorners))]
namespace Capture.Common.Droid.CustomRenderers
{
    /// <summary>
    /// Registered for CodeEntry, the registration code and PIN entry. It always uses a white pill
    /// outline and wider letter spacing.
    /// </summary>
    public class CodeEntryRoundedCorners : EntryRenderer
    {
        public CodeEntryRoundedCorners(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                GradientDrawable gradientDrawable = new GradientDrawable();
                gradientDrawable.SetCornerRadius(150f);
                // The stroke is always white, whatever the element's text color.
                gradientDrawable.SetStroke(1, Color.White.ToAndroid());
                Control.SetBackground(gradientDrawable);
                // TextView.LetterSpacing exists only from API level 21, so older devices keep
                // normal spacing.
                if ((int)Build.VERSION.SdkInt >= 21)
                {
                    Control.LetterSpacing = 1f;
                }
                // Padding is 15 pixels on every side, unlike the other entries, which use 20 on
                // the left.
                Control.SetPadding(15, 15, 15, 15);
            }
        }

    }
}
