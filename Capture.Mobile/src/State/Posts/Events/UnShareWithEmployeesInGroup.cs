/*
 * Event withdrawing sharing from the employees of the group named by GroupId, with the given id
 * set as the event Id.
 */
using System;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Posts.Events
{
    public class UnShareWithEmployeesInGroup : Event
    {
        public readonly Guid GroupId;

        public UnShareWithEmployeesInGroup(Guid id, Guid groupId)
        {
            Id = id;
            GroupId = groupId;
        }
    }
}
