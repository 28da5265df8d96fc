namespace Capture.Mobile.Shared.Enums
{
    /// <summary>
    /// None (0) is the default. Report (2) marks a message that carries a report, and Post (1) a
    /// standard message.
    /// </summary>
    public enum ItemType
    {
        /// <summary>
        /// Unknown type
        /// </summary>
        None = 0,

        /// <summary>
        /// A standard message
        /// </summary>
        Post = 1,

        /// <summary>
        /// A message containing a report
        /// </summary>
        Report = 2
    }
}
