/*
 * Keeps horizontal swipes inside a CarouselView on Android when the carousel sits in a scrolling
 * parent. OnInterceptTouchEvent records the raw position of each Down, Move and Up event. On later
 * events in the same gesture, it compares the horizontal and vertical movement since the previous
 * event. When the movement is mostly horizontal, it asks the parent not to intercept the gesture.
 */
using System;
using Android.Content;
using Android.Views;
using Capture.Common.Droid.CustomRenderers;
using Xamarin.Forms;

[assembly: ExportRenderer(typeof(CarouselView), typeof(CarouselViewRenderer))]
namespace Capture.Common.Droid.CustomRenderers
{
    public class CarouselViewRenderer : Xamarin.Forms.Platform.CarouselViewRenderer
    {
        /// <summary>
        /// Set on the first Down or Move event and cleared only by Cancel. The two floats hold the
        /// raw screen position of the last handled event.
        /// </summary>
        private bool _moving;
        private float _prevX;
        private float _prevY;

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            if (ev.Action == MotionEventActions.Move || ev.Action == MotionEventActions.Up || ev.Action == MotionEventActions.Down)
            {
                // A Down event always takes the else branch, which starts tracking without
                // comparing against the previous gesture's position.
                if (_moving && ev.Action != MotionEventActions.Down)
                {
                    // From (100,200) to (130,210), the horizontal change of 30 is larger than the
                    // vertical change of 10. The parent is then told not to steal the touch.
                    if (Math.Abs(ev.RawX - _prevX) > Math.Abs(ev.RawY - _prevY))
                    {
                        Parent?.RequestDisallowInterceptTouchEvent(true);
                    }
                }
                else
                {
                    _moving = true;
                }

                _prevX = ev.RawX;
                _prevY = ev.RawY;
            }

            // Only Cancel resets the state; Up leaves _moving set.
            if (ev.Action == MotionEventActions.Cancel)
            {
                _moving = false;
                _prevX = 0;
                _prevY = 0;
            }
            return base.OnInterceptTouchEvent(ev);
        }

    }

}
