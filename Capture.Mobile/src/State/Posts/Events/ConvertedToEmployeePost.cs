/*
 * Event recording a conversion to an employee post, carrying the employee's user identifier under
 * the given event Id.
 */
using System;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Posts.Events
{
    public class ConvertedToEmployeePost : Event
    {
        public readonly Guid EmployeeUserId;

        public ConvertedToEmployeePost(Guid id, Guid employeeUserId)
        {
            Id = id;
            EmployeeUserId = employeeUserId;
        }
    }
}
