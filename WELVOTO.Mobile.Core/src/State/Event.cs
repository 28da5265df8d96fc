using System;

namespace WELVOTO.Mobile.Core.State
{
    /// <summary>
    /// Represents an event that can have multiple listeners and
    /// can be handled externally and internally.
    /// </summary>
    public abstract class Event
    {
        /// <summary>
        /// Only derived events can assign the identifier; it is Guid.Empty unless a subclass sets
        /// it.
        /// </summary>
        public Guid Id { get; protected set; }

        /// <summary>
        /// Determines whether the data should be sent to amplitude. Default value is true.
        /// </summary>
        public bool SendDataToAmplitude { get; protected set; } = true;

        protected Event() { }
    }
}
