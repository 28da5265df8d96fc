/*
 * Carries a new message detail, using its id as the event id, plus a flag for also sending it to
 * the server; a null message throws.
 */
using Capture.Mobile.Shared.ReadModels;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Messages.Events
{
    public class MessageCreated : Event
    {
        public readonly MessageDetail Message;
        public readonly bool SendToServer;

        public MessageCreated(MessageDetail message, bool sendToServer)
        {
            Id = message.Id;
            Message = message;
            SendToServer = sendToServer;
        }
    }
}
