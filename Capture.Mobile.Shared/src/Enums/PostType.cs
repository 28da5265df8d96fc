namespace Capture.Mobile.Shared.Enums
{
    /// <summary>
    /// The values are stored as numbers. Post (0) is the default, and new kinds must take unused
    /// numbers.
    /// </summary>
    public enum PostType
    {
        /// <summary>
        /// Standard post
        /// </summary>
        Post = 0,

        /// <summary>
        /// An observation made about a child
        /// </summary>
        Observation = 1,

        /// <summary>
        /// A note written quickly about a child
        /// </summary>
        QuickObservation = 2,

        /// <summary>
        /// A baseline note written quickly about a child
        /// </summary>
        BaseLineObservation = 3,

        /// <summary>
        /// A task that can be monitored throughout the system
        /// </summary>
        Task = 4
    }
}
