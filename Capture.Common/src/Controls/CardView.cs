/*
 * Frame with no padding that, on iOS, also drops its shadow, outline and background, so the card
 * itself draws nothing.
 */
using System;
using Xamarin.Forms;

namespace Capture.Common.Controls
{
    public class CardView : Frame
    {
        public CardView()
        {
            Padding = 0;

            if (Device.RuntimePlatform.ToUpper() == "IOS")
            {
                HasShadow = false;
                OutlineColor = Color.Transparent;
                BackgroundColor = Color.Transparent;
            }
        }
    }
}
