/*
 * Carries an employee summary and takes its id as the event id; EmployeeStore adds, replaces or
 * removes the item from it.
 */
using Capture.Mobile.Shared.ReadModels;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Employees.Events
{
    public class EmployeeCreated : InternalEvent
    {
        public readonly EmployeeSummary Employee;

        public EmployeeCreated(EmployeeSummary employee)
        {
            Id = employee.Id;
            Employee = employee;
        }
    }
}
