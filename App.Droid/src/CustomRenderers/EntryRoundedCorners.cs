/*
 * Restyles the native Android text box behind each Xamarin.Forms Entry: once the native control
 * exists, it gets a rounded background with a white outline, pixel padding, and word
 * capitalisation for plain-text input.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using App.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace App.Droid.CustomRenderers
{
    public class EntryRoundedCorners : EntryRenderer
    {
        public EntryRoundedCorners(Context context) : base(context)
        {

        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {
                GradientDrawable gd = new GradientDrawable();
                // The radius of 100 and the stroke width of 2 are raw pixels, not
                // density-independent units.
                gd.SetCornerRadius(100);
                gd.SetStroke(2, Xamarin.Forms.Color.White.ToAndroid());
                Control.SetBackground(gd);
                // The equality test only matches plain text with no flags, so an entry already
                // carrying a password or email variation keeps its input type.
                if (Control.InputType == Android.Text.InputTypes.ClassText)
                {
                    Control.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextFlagCapWords;
                }

                Control.SetPadding(20, 15, 15, 15);
            }
        }
    }
}
