/*
 * Event carrying a member summary to add, with the given id set as the event Id.
 */
using System;
using Capture.Mobile.Shared.ReadModels;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Posts.Events
{
    public class MemberAdded : Event
    {
        public readonly MemberSummary Member;

        public MemberAdded(Guid id, MemberSummary member)
        {
            Id = id;
            Member = member;
        }
    }
}
