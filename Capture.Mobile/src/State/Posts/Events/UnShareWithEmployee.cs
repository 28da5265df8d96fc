/*
 * Event withdrawing sharing from the employee named by EmployeeId, with the given id set as the
 * event Id.
 */
using System;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Posts.Events
{
    public class UnShareWithEmployee : Event
    {
        public readonly Guid EmployeeId;

        public UnShareWithEmployee(Guid id, Guid employeeId)
        {
            Id = id;
            EmployeeId = employeeId;
        }
    }
}
