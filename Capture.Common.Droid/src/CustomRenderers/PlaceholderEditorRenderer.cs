/*
 * Adds a placeholder with its own color to an Editor on Android. OnElementChanged applies the
 * element's Placeholder as the native hint and its PlaceholderColor as the hint color.
 * OnElementPropertyChanged reapplies either one when that property changes, before the base
 * handler runs. The native default hint colors are saved the first time a custom color is set.
 * They are restored when the color goes back to default.
 */
using Android.Content;
using Capture.Common.Controls;
using Capture.Common.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AColor = Android.Graphics.Color;
using AView = Android.Views.View;

[assembly: ExportRenderer(typeof(PlaceholderEditor), typeof(PlaceholderEditorRenderer))]
namespace Capture.Common.Droid.CustomRenderers
{
    public class PlaceholderEditorRenderer : EditorRenderer
    {
        /// <summary>
        /// Stays null until a non-default placeholder color is first applied. After that it keeps
        /// the control's original hint colors.
        /// </summary>
        private Android.Content.Res.ColorStateList _hintTextColorDefault;

        public PlaceholderEditorRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            UpdatePlaceholderText();
            UpdatePlaceholderColor();
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == PlaceholderEditor.PlaceholderProperty.PropertyName)
                UpdatePlaceholderText();
            else if (e.PropertyName == PlaceholderEditor.PlaceholderColorProperty.PropertyName)
                UpdatePlaceholderColor();

            base.OnElementPropertyChanged(sender, e);
        }

        protected virtual void UpdatePlaceholderText()
        {
            var element = (PlaceholderEditor)Element;

            // Leaves the hint alone when it already matches, so an unchanged value is not written
            // again.
            if (Control.Hint == element.Placeholder)
                return;

            Control.Hint = element.Placeholder;
        }

        protected virtual void UpdatePlaceholderColor()
        {
            var element = (PlaceholderEditor)Element;

            Color placeholderTextColor = element.PlaceholderColor;

            // A default color restores the saved hint colors only if a custom color was set
            // earlier. Otherwise the native default is left as it is.
            if (placeholderTextColor.IsDefault)
            {
                if (_hintTextColorDefault != null)
                    Control.SetHintTextColor(_hintTextColorDefault);
            }
            else
            {
                // save the default value to restore if placeholder color removed
                if (_hintTextColorDefault == null)
                    _hintTextColorDefault = Control.HintTextColors;

                // Builds the hint color from the chosen color and passes the saved list, so the
                // disabled-state color is preserved from it.
                Control.SetHintTextColor(placeholderTextColor.ToAndroidPreserveDisabled(_hintTextColorDefault));
            }
        }
    }
}
