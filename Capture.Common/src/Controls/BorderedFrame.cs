/*
 * Frame subclass that adds no behavior of its own.
 */
using Xamarin.Forms;

namespace Capture.Common.Controls
{
	public class BorderedFrame : Frame
	{
		public BorderedFrame()
		{
		}
	}
}
