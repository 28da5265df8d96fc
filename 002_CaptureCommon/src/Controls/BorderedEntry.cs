using Xamarin.Forms;

namespace Capture.Common.Controls
{
    /// <summary>
    /// Behaves as a plain Entry; only the type is different.
    /// </summary>
    public class BorderedEntry : Entry
    {
        public BorderedEntry()
		{
		}
	}
}
