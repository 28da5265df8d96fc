namespace Capture.Mobile.Shared.Enums
{
    /// <summary>
    /// Enum of value triggers to send a notification
    /// </summary>
    public enum NotificationType
    {
        /// <summary>
        /// There are no explicit values, so the order fixes the numbers from 0 to 3; insert new
        /// members only at the end.
        /// </summary>
        Shared,
        Commented,
        Mentioned,
        Related
    }
}
