/*
 * Marks the message with the given id as sent; no other data.
 */
using System;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Messages.Events
{
    public class MessageSent : Event
    {
        public MessageSent(Guid id)
        {
            Id = id;
        }
    }
}
