/*
 * Records that the employee EmployeeId was removed from the item with the event's id.
 */
using System;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Messages.Events
{
    public class EmployeeRemoved : Event
    {
        public readonly Guid EmployeeId;

        public EmployeeRemoved(Guid id, Guid employeeId)
        {
            Id = id;
            EmployeeId = employeeId;
        }
    }
}
