/*
 * Lets the user zoom and pan an image by touch: pinch scales about the finger point, a one-finger
 * drag moves the zoomed image, and a double tap switches between full zoom and fit. The three
 * gesture handlers share one state, the view's own Scale, Translation and Anchor values, and the
 * pinch and pan handlers also keep the values captured when their gesture starts. Each re-measure
 * puts that state back to unzoomed. Pinch may briefly go past the zoom limits and springs back
 * into range when the gesture ends.
 */
using System;

using Xamarin.Forms;
using FFImageLoading.Forms;

namespace Capture.Common.Controls
{
   public class FullScreenImage : CachedImage
   {
       private const double MinScale = 1.0;
       private const double MaxScale = 4.0;
       /// <summary>
       /// Pinch may go this far past the limits while the fingers are still down. Below 1 it is
       /// added as is, above 4 it is scaled by MaxScale, so the running range is 0.85 to 4.6.
       /// </summary>
       private const double Overshoot = 0.15;

       private double _startScale;
       private double _lastX;
       private double _lastY;

       public double InitialWidhtRequest;

       public FullScreenImage()
       {
            var pinch = new PinchGestureRecognizer();
            pinch.PinchUpdated += OnPinchUpdated;
            GestureRecognizers.Add(pinch);

            var pan = new PanGestureRecognizer();
            pan.PanUpdated += OnPanUpdated;
            GestureRecognizers.Add(pan);

            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 2 };
            tap.Tapped += OnTapped;
            GestureRecognizers.Add(tap);

            Scale = MinScale;
            TranslationX = TranslationY = 0;
            // Anchor 0,0 is the top-left corner. Double tap and pinch move it before they zoom.
            AnchorX = AnchorY = 0;
       }
               
       protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
       {
           // Putting the zoom back on every measure keeps the layout from being sized with a stale
           // scale or offset.
           Scale = 1;
           TranslationX = TranslationY = 0;
           AnchorX = AnchorY = 0;

           return base.OnMeasure(widthConstraint, heightConstraint);
       }

       private void OnTapped(object sender, EventArgs e)
       {
           if (Scale > MinScale)
           {
               this.ScaleTo(MinScale, 250, Easing.CubicInOut);
               this.TranslateTo(0, 0, 250, Easing.CubicInOut);
           }
           else
           {
               // Zooming in from the centre keeps the middle of the picture in view. At 0,0 it
               // would grow away from the top-left corner.
               AnchorX = AnchorY = 0.5;
               this.ScaleTo(MaxScale, 250, Easing.CubicInOut);
           }
       }

       private void OnPanUpdated(object sender, PanUpdatedEventArgs e)
       {
           // At scale 1 the image already fits, so a drag does nothing.
           if (Scale > MinScale)// Prevent Panning when zoomed out
           {
               switch (e.StatusType)
               {
                   case GestureStatus.Started:

                       // The offset is saved when the drag starts because TotalX and TotalY count
                       // from that point and not from the last update.
                       _lastX = TranslationX;
                       _lastY = TranslationY;
                       break;

                   case GestureStatus.Running:
                       // The finger distance is multiplied by the zoom, and the result stays
                       // within half the width each way. With Width 300, Scale 2 and TotalX 20,
                       // the image moves 40 from where it started, limited to the range -150 to
                       // 150.
                       TranslationX = Clamp(_lastX + (e.TotalX * Scale), -Width / 2, Width / 2);
                       TranslationY = Clamp(_lastY + (e.TotalY * Scale), -Height / 2, Height / 2);
                       break;

                   case GestureStatus.Completed:
                       break;
                       
                   default:
                       break;
               }
           }
       }

      private void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
      {
           switch (e.Status)
           {
               case GestureStatus.Started:
                   _startScale = Scale;
                   // ScaleOrigin gives the pinch centre as a fraction of the view, so the zoom
                   // stays under the fingers.
                   AnchorX = e.ScaleOrigin.X;
                   AnchorY = e.ScaleOrigin.Y;
                   break;
               case GestureStatus.Running:
                   // Each update adds its change, scaled by the zoom at the start of the pinch.
                   // Starting at 2, an update with e.Scale 1.1 adds 0.2.
                   var current = Scale + (e.Scale - 1) * _startScale;
                   Scale = Clamp(current, MinScale - Overshoot, MaxScale + (Overshoot * MaxScale));
                   break;
               case GestureStatus.Completed:
                   // After the overshoot range is used, a zoom outside 1 to 4 animates back to the
                   // nearest limit.
                   if (this.Scale > MaxScale)
                   {
                       this.ScaleTo(MaxScale, 250, Easing.SpringOut);
                   }
                   else if (Scale < MinScale)
                   {
                       this.ScaleTo(MinScale, 250, Easing.SpringOut);
                   }
                   break;
           }
       }
       /// <summary>
       /// A value below the minimum gives the minimum, and a value above the maximum gives the
       /// maximum. A value equal to either bound comes back as it is.
       /// </summary>
       static T Clamp<T>(T value, T minimum, T maximum) where T : IComparable
       {
           if (value.CompareTo(minimum) < 0)
           {
               return minimum;
           }
           if (value.CompareTo(maximum) <= 0)
           {
               return value;
           }
           return maximum;
       }
   }
}
