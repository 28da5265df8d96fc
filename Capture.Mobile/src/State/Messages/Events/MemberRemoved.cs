/*
 * Records that the member MemberId was removed from the item with the event's id.
 */
using System;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Messages.Events
{
    public class MemberRemoved : Event
    {
        public readonly Guid MemberId;

        public MemberRemoved(Guid id, Guid memberId)
        {
            Id = id;
            MemberId = memberId;
        }
    }
}
