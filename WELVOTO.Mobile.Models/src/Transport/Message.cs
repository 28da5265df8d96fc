using System;

namespace WELVOTO.Mobile.Models.Transport
{
    /// <summary>
    /// Wrapper for web socket messages - define your payload type and use the type field to route the message to the appropriate action.
    /// </summary>
    public class Message
    {
        /// <summary>
        /// Payload is untyped, so receivers read PayloadType to decide how to cast it. PayloadId
        /// defaults to null when the message concerns no single item.
        /// </summary>
        public Message(object payload, string payloadtype, string changeId, Guid? payloadId = null)
        {
            Payload = payload;
            PayloadType = payloadtype;
            ChangeId = changeId;
            PayloadId = payloadId;
        }

        /// <summary>
        /// Setters are private, so a message cannot change after it is built.
        /// </summary>
        public object Payload { get; private set; }

        public string PayloadType { get; private set; }

        public string ChangeId { get; private set; }

        public Guid? PayloadId { get; private set; }
    }
}
