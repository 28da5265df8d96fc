/*
 * Carries a reply's message detail, using its id as the event id, together with the id of the
 * message being replied to.
 */
using System;
using Capture.Mobile.Shared.ReadModels;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Messages.Events
{
    public class ReplyCreated : Event
    {
        public readonly MessageDetail Message;
        public readonly Guid OriginalMessageId;

        public ReplyCreated(MessageDetail message, Guid originalMessageId)
        {
            Id = message.Id;
            Message = message;
            OriginalMessageId = originalMessageId;
        }
    }
}
