/*
 * Holds the app's employee summaries in a singleton store. Commands reach Handle, which calls the
 * service and returns events; events reach the On methods, which update items in the store.
 * SynchroniseAll refreshes the list by dispatching one EmployeeCreated per employee fetched from
 * the server. Every observed change triggers SaveState, and events flagged for analytics are
 * reported by their type name.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Capture.Mobile.Services;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.ViewModels;
using WELVOTO.Mobile.Core;
using WELVOTO.Mobile.Core.State;
using WELVOTO.Mobile.Core.Extensions;
using Capture.Mobile.State.Employees.Commands;
using Capture.Mobile.State.Employees.Events;
using Xamvvm;

namespace Capture.Mobile.State.Employees
{
    public class EmployeeStore : Store<EmployeeSummary>
    {
        private static readonly EmployeeStore _instance = new EmployeeStore();

        private readonly IEmployeeService _employeeService;
        private readonly IUserService _userService;

        private EmployeeStore()
        {
            _employeeService = new EmployeeService();
            _userService = new UserService();

            // Saves state on every notification from Observe.
            this.Observe().Subscribe(async es => await SaveState());
            this.StateChangedEvent += (sender, e) =>
            {
                if (e.SendDataToAmplitude)
                {
                    // Reports the event's full type name to Amplitude only when the event asks for
                    // it.
                    Utils.SendDataToAmplitude(e.GetType().FullName);
                }
            };
        }

        /// <summary>
        /// Each access goes through GetInitialisedInstance on the single shared instance, so
        /// callers await the Task before use.
        /// </summary>
        public static Task<EmployeeStore> Instance => GetInitialisedInstance(_instance);

        public async Task<IEnumerable<Event>> Handle(CreateEmployee command)
        {
            var employeeId = await _employeeService.CreateEmployee(command);

            // Guid.Empty from the service means nothing was created, so no event is returned.
            if (employeeId != Guid.Empty)
            {
                // The summary is built locally from the command with a custom avatar, not fetched
                // from the server.
                return new[] { new EmployeeCreated(new EmployeeSummary{
                    Avatar = new Avatar(){ AvatarType = AvatarType.Custom},
                    FirstName = command.Forename,
                    LastName = command.Surname,
                    Id = employeeId,
                    IsEnabled = command.IsEnabled
                    })};
            }

            return new Event[0];
        }

        public void On(FailedToGetEmployees ev)
        {
        }

        /// <summary>
        /// Upsert keyed by employee id: unknown and not deleted adds it, known and deleted removes
        /// it, known and not deleted replaces it, and unknown and deleted is ignored.
        /// </summary>
        public void On(EmployeeCreated ev)
        {
            var delegateItem = GetItem(ev.Employee.Id);
            if (delegateItem == null)
            {
                // A new item is added only when it is not flagged deleted.
                if (!ev.Employee.IsDeleted)
                {
                    AddItem(ev.Employee);
                }
            }
            else
            {
                if (ev.Employee.IsDeleted)
                {
                    RemoveItem(ev.Employee);
                }
                else
                {
                    AddOrReplaceItem(ev.Employee);
                }
            }
        }

        public void On(AvatarBackgroundUpdated ev)
        {
            // The service gets the new colour first; the cached item, if present, is then updated
            // in place.
            _employeeService.UpdateAvatarBackgroundColor(ev.Color);
            var item = GetItem(ev.Id);
            if (item != null)
            {
                item.AvatarBackgroundColor = ev.Color;
            }
        }

        public void On(AcceptedTermsAndConditions ev)
        {
            // The user service records the version first; the cached item, if present, then gets
            // it too.
            _userService.UpdateAcceptedTermsAndConditionsVersion(ev.Version);
            var item = GetItem(ev.Id);
            if (item != null)
            {
                item.AcceptedTermsAndConditionsVersion = ev.Version;
            }
        }

        /// <summary>
        /// A null result leaves the store unchanged, and employees missing from the result are
        /// never removed. Any exception becomes a FailedToGetEmployees event, whose handler does
        /// nothing.
        /// </summary>
        public override async Task SynchroniseAll()
        {
            try
            {
                var employees = await _employeeService.GetEmployees();
                if (employees != null)
                {
                    foreach (var emp in employees)
                    {
                        Dispatch(new EmployeeCreated(emp));
                    }
                }
            }
            catch (Exception e)
            {
                Dispatch(new FailedToGetEmployees());
            }
        }
    }
}
