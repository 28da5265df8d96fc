namespace Capture.Mobile.Shared.Transport
{
    /// <summary>
    /// There are no explicit values, so the numbers come from declaration order. The first four
    /// match NotificationType, so append new members only after Liked.
    /// </summary>
    public enum PushNotificationType
    {
        /// <summary>
        /// Entity has been shared with user
        /// </summary>
        Shared,

        /// <summary>
        /// Entity has been commented on
        /// </summary>
        Commented,

        /// <summary>
        /// Entity has been mentioned
        /// </summary>
        Mentioned,

        /// <summary>
        /// Entity has been linked to another entity
        /// </summary>
        Related,

        /// <summary>
        /// Message has been sent
        /// </summary>
        Sent,

        /// <summary>
        /// Entity has been created
        /// </summary>
        Created,

        /// <summary>
        /// Message has been replied to
        /// </summary>
        Replied,

        /// <summary>
        /// Message has been liked
        /// </summary>
        Liked
    }
}
