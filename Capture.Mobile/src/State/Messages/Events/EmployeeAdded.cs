/*
 * Records that the employee EmployeeId was added to the item with the event's id.
 */
using System;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Messages.Events
{
    public class EmployeeAdded : Event
    {
        public readonly Guid EmployeeId;

        public EmployeeAdded(Guid id, Guid employeeId)
        {
            Id = id;
            EmployeeId = employeeId;
        }
    }
}
