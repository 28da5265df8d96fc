/*
 * Box-shaped tap target that reports taps through its Clicked event, passing itself so a handler
 * can read the index set by the owning layout. Layout1 links back to that layout and notifies only
 * when the reference changes.
 */
using System;
using Xamarin.Forms;

namespace Capture.Mobile.Controls
{
    public class DotButton : BoxView
    {
        public delegate void ClickHandler(DotButton sender);
        public event ClickHandler Clicked;
        public int index;

        private DotButtonsLayout layout;

        internal DotButtonsLayout Layout1
        {
            get
            {
                return this.layout;
            }

            set
            {
                if (object.Equals(this.layout, value))
                    return;

                this.layout = value;
                OnPropertyChanged();
            }
        }

        public DotButton()
        {
            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Command = new Command(() =>
            {
                // Invoking the event with no subscribers would throw, hence the null check.
                if (Clicked != null)
                {
                    Clicked(this);
                }
            });
            GestureRecognizers.Add(tap);
        }
    }
}
