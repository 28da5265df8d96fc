/*
 * Records that the member MemberId was added to the item with the event's id.
 */
using System;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Messages.Events
{
    public class MemberAdded : Event
    {
        public readonly Guid MemberId;

        public MemberAdded(Guid id, Guid memberId)
        {
            Id = id;
            MemberId = memberId;
        }
    }
}
