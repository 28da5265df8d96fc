using Xamarin.Forms;

namespace Capture.Common.Controls
{
    /// <summary>
    /// Behaves as a plain Picker; only the type is different.
    /// </summary>
    public class ExtendedPicker : Picker
    {
    }
}
