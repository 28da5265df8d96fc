/*
 * Event naming, by MemberId, a member to remove under the given event Id.
 */
using System;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Posts.Events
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
