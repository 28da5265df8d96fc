/*
 * Visibility levels numbered 0 to 3, from Private up to Public.
 */
namespace Capture.Mobile.Shared.Enums
{
    public enum DocumentVisibility
    {
        Private = 0,
        RestrictedInternal = 1,
        Internal = 2,
        Public = 3,
    }
}
