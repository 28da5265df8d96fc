using Xamarin.Forms;

namespace Capture.Common.Controls
{
    /// <summary>
    /// Entry for registration codes and PINs; the "CodeEntry" style and the platform renderer give
    /// it its look.
    /// </summary>
    public class CodeEntry : Entry
    {
    }
}
