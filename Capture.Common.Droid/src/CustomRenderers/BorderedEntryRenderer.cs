/*
 * Draws a BorderedEntry on Android as a strongly rounded outlined field. After the base renderer
 * creates the native control, OnElementChanged sets a GradientDrawable background. The stroke is
 * white when the element's text is white and blue otherwise. The method then adds word
 * capitalisation to plain text input and applies fixed padding.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Capture.Common.Controls;
using Capture.Common.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(BorderedEntry), typeof(BorderedEntryRenderer))]
namespace Capture.Common.Droid.CustomRenderers
{
    public class BorderedEntryRenderer: EntryRenderer
    {
        public BorderedEntryRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                GradientDrawable gradientDrawable = new GradientDrawable();
                // A radius of 150 is much larger than the editor's 20, which gives the entry
                // strongly rounded ends.
                gradientDrawable.SetCornerRadius(150f);

                // The check compares against Color.White exactly, so an off-white text color still
                // falls to the blue stroke.
                if (e.NewElement?.TextColor == Xamarin.Forms.Color.White)
                {
                    gradientDrawable.SetStroke(1, Color.White.ToAndroid());
                }
                else
                {
                    gradientDrawable.SetStroke(1, Color.FromHex("#0197FF").ToAndroid());
                }

                Control.SetBackground(gradientDrawable);
                // Only the plain text class is changed. The new input type keeps the text class
                // and adds the cap-words flag, and numeric or password types are left as they are.
                if (Control.InputType == Android.Text.InputTypes.ClassText)
                {
                    Control.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextFlagCapWords;
                }

                // The padding is fixed in pixels, with 20 on the left and 15 on the other sides.
                // Unlike the bordered editor, it does not read the element's Padding.
                Control.SetPadding(20, 15, 15, 15);
            }
        }
    }
}
