/*
 * Combinable publish targets; EmployeesInGroup | IndividualEmployees gives 12, and NoEmployees is
 * 0.
 */
using System;

namespace Capture.Mobile.Shared.Enums
{
    [Flags]
    public enum EmployeePublishOption
    {
        NoEmployees = 0,
        AllEmployees = 1,
        EmployeesInGroup = 4,
        IndividualEmployees = 8,
        AllInGroup = 16,
        Role = 32
    }
}
