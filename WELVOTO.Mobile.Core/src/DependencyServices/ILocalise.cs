using System.Globalization;

namespace WELVOTO.Mobile.Core.DependencyServices
{
    /// <summary>
    /// The device's language setting, read by ResourceContainer on Android and iOS.
    /// </summary>
    public interface ILocalise
    {
        CultureInfo GetCurrentCultureInfo();
    }
}
