/*
 * Lets every Xamarin.Forms ListView on Android keep vertical scrolling when it sits inside a
 * parent that could take the gesture. OnInterceptTouchEvent records the raw position of each Down,
 * Move and Up event. When later movement in the gesture is mostly vertical, it asks the parent not
 * to intercept. Cancel resets the tracking.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Capture.Common.Droid.CustomRenderers;
using ListView = Xamarin.Forms.ListView;

[assembly: Xamarin.Forms.ExportRenderer(typeof(ListView), typeof(CustomListViewRenderer))]
namespace Capture.Common.Droid.CustomRenderers
{
    public class CustomListViewRenderer : Xamarin.Forms.Platform.Android.ListViewRenderer
    {
        /// <summary>
        /// Set on the first Down or Move event and cleared only by Cancel. The floats hold the raw
        /// position of the previous handled event.
        /// </summary>
        private bool _moving;
        private float _prevX;
        private float _prevY;


        public CustomListViewRenderer(Context context)
            : base(context)
        {


        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            if (ev.Action == MotionEventActions.Move || ev.Action == MotionEventActions.Up || ev.Action == MotionEventActions.Down)
            {
                if (_moving && ev.Action != MotionEventActions.Down)
                {
                    // This comparison is the opposite of the carousel renderer's. From (100,200)
                    // to (105,240), the horizontal change of 5 is smaller than the vertical change
                    // of 40, so the parent is blocked.
                    if (Math.Abs(ev.RawX - _prevX) < Math.Abs(ev.RawY - _prevY))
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

            if (ev.Action == MotionEventActions.Cancel)
            {
                _moving = false;
                _prevX = 0;
                _prevY = 0;
            }
            // The base result is always returned, so this list's own interception decision is
            // unchanged.
            return base.OnInterceptTouchEvent(ev);
        }

    }

}
