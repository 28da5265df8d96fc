/*
 * Carries the data for creating an employee as an immutable command. EmployeeStore.Handle sends it
 * to the employee service and turns a non-empty returned id into an EmployeeCreated event.
 */
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.State.Employees;
using Capture.Mobile.ViewModels;
using WELVOTO.Mobile.Core.State;
using SalutationType = Capture.Mobile.Shared.Enums.SalutationType;

namespace Capture.Mobile.State.Employees.Commands
{
    public class CreateEmployee : IDomainCommand<EmployeeStore>
    {
        public readonly string Forename;
        public readonly string Surname;
        public readonly string Email;
        public readonly string UserName;
        public readonly bool IsEnabled;
        public readonly SalutationType Salutation;
        /// <summary>
        /// Roles holds the caller's array reference, so later changes to that array show through
        /// the command.
        /// </summary>
        public readonly OrganisationRole[] Roles;

        public CreateEmployee(string forename, string surname, string email, string username, bool isEnabled, SalutationType salutation, OrganisationRole[] roles)
        {
            Forename = forename;
            Surname = surname;
            Email = email;
            Salutation = salutation;
            Roles = roles;
            UserName = username;
            IsEnabled = isEnabled;
        }
    }
}
