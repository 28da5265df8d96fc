/*
 * Declares employee operations: listing all employees or those in a numeric role, creating one
 * from a CreateEmployee command that yields the new Guid, and updating an avatar background colour
 * given as a string.
 */
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.State.Employees.Commands;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Capture.Mobile.Services
{
    public interface IEmployeeService
    {
        Task<List<EmployeeSummary>> GetEmployees();
        Task<Guid> CreateEmployee(CreateEmployee command);
        Task<List<EmployeeSummary>> GetEmployeesInRole(int roleId);
        Task UpdateAvatarBackgroundColor(string color);
    }
}
