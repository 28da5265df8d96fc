/*
 * Avatar styles: Initials at 0 is the default, then StockAvatar and Custom.
 */
namespace Capture.Mobile.Shared.ReadModels
{
    public enum AvatarType
    {
        Initials = 0,

        StockAvatar = 1,

        Custom = 2
    }
}
