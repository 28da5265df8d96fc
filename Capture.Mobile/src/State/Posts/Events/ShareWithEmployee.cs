/*
 * Event sharing with the single employee named by EmployeeId, with the given id set as the event
 * Id.
 */
using System;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Posts.Events
{
    public class ShareWithEmployee : Event
    {
        public readonly Guid EmployeeId;

        public ShareWithEmployee(Guid id, Guid employeeId)
        {
            Id = id;
            EmployeeId = employeeId;
        }
    }
}
