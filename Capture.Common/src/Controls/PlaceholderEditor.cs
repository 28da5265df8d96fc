using Xamarin.Forms;

namespace Capture.Common.Controls
{
    /// <summary>
    /// Editor whose Placeholder and PlaceholderColor the platform renderer draws.
    /// </summary>
    public class PlaceholderEditor : Editor
    {
    }
}
