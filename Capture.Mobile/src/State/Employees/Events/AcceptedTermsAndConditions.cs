/*
 * Records that the employee with the event id accepted a terms-and-conditions version, which
 * EmployeeStore stores.
 */
using System;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Employees.Events
{
    public class AcceptedTermsAndConditions : Event
    {
        public readonly string Version;
        
        public AcceptedTermsAndConditions(Guid id, string version)
        {
            Id = id;
            Version = version;
        }
    }
}
