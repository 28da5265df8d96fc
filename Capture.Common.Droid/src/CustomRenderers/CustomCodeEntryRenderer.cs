/*
 * Draws a CustomCodeEntry on Android as a rounded field whose outline color comes from the
 * element's BorderColor. OnElementChanged sets the background, adds word capitalisation for plain
 * text input, and applies fixed padding. These settings are applied once, after the base renderer
 * has created the native control.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Capture.Common.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using CustomEntry = Capture.Common.Controls.CustomCodeEntry;

[assembly: ExportRenderer(typeof(CustomEntry), typeof(CustomCodeEntryRenderer))]
namespace Capture.Common.Droid.CustomRenderers
{
    public class CustomCodeEntryRenderer : EntryRenderer
    {
        public CustomCodeEntryRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                // The cast assumes the new element is a CustomCodeEntry, the type this renderer is
                // registered for, so that BorderColor can be read.
                var element = (CustomEntry)e.NewElement;

                GradientDrawable gradientDrawable = new GradientDrawable();
                gradientDrawable.SetCornerRadius(100f);
                // BorderColor is read only here. This class has no property-changed handler, so a
                // later change to BorderColor does not redraw the stroke.
                gradientDrawable.SetStroke(1, element.BorderColor.ToAndroid());
                Control.SetBackground(gradientDrawable);
                // Only the exact plain text class is changed. Other input types keep their flags.
                if (Control.InputType == Android.Text.InputTypes.ClassText)
                {
                    Control.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextFlagCapWords;
                }

                Control.SetPadding(20, 15, 15, 15);
            }
        }
    }
}
