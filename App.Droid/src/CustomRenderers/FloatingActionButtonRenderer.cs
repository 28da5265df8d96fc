/*
 * Renders a Forms FloatingActionButton element as a native support-library floating action button.
 * When an element is attached, a new native button is built, tinted from ButtonColor, given the
 * element's image file as its drawable, and wired so that native taps raise the Forms click. Later
 * ButtonColor and Image property changes are pushed onto that same native control.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Content.Res;
using Android.Support.V4.View;
using App.Droid;
using Capture.Common.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Button = Xamarin.Forms.Button;

namespace App.Droid.CustomRenderers
{
    public class FloatingActionButtonRenderer : Xamarin.Forms.Platform.Android.AppCompat.ViewRenderer<FloatingActionButton, global::Android.Support.Design.Widget.FloatingActionButton>
    {
        public FloatingActionButtonRenderer(Context context) : base(context)
        {
        }

        public static void Initialie()
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<FloatingActionButton> e)
        {
            base.OnElementChanged(e);

            // Detaching, where NewElement is null, leaves the existing native control untouched.
            if (e.NewElement == null)
                return;

            var fab = new global::Android.Support.Design.Widget.FloatingActionButton(Context);

            ViewCompat.SetBackgroundTintList(fab, ColorStateList.ValueOf(Element.ButtonColor.ToAndroid()));
            fab.UseCompatPadding = true;

            string imgName = ((Button)Element).Image?.File;
            if (imgName != null)
            {
                fab.SetImageDrawable(ResourceManager.GetDrawable(Context, imgName));
            }

            fab.Click += Fab_Click;

            SetNativeControl(fab);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);

            // Raising the native button after each layout keeps it drawn above sibling views that
            // share its parent.
            Control.BringToFront();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var button = Control;

            if (e.PropertyName == "ButtonColor")
            {
                button.BackgroundTintList = ColorStateList.ValueOf(Element.ButtonColor.ToAndroid());
            }

            if (e.PropertyName == "Image")
            {
                // A null image leaves the previous drawable in place.
                string imgName = ((Button)Element).Image?.File;
                if (imgName != null)
                {
                    button.SetImageDrawable(ResourceManager.GetDrawable(Context, imgName));
                }
            }

            base.OnElementPropertyChanged(sender, e);
        }

        /// <summary>
        /// Forwards native taps to the Forms button controller, which raises the element's Clicked
        /// event and runs its command.
        /// </summary>
        private void Fab_Click(object sender, EventArgs e)
        {
            ((IButtonController)Element).SendClicked();
        }
    }
}
