namespace WELVOTO.Mobile.Core.State
{
    /// <summary>
    /// Represents an event that can be triggered by any component internally.
    /// </summary>
    public abstract class InternalEvent : Event
    {
        protected InternalEvent()
        {
            // Internal events are not sent to Amplitude by default.
            SendDataToAmplitude = false;
        }
    }
}
