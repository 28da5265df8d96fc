using Xamarin.Forms;

namespace Capture.Common.Controls
{
    /// <summary>
    /// Button that the platform renderer draws without elevation.
    /// </summary>
    public class FlatButton : Button
    {
    }
}
