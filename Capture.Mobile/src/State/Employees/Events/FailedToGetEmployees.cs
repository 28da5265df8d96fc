/*
 * Signals that fetching employees failed; it carries no data.
 */
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Employees.Events
{
    public class FailedToGetEmployees : InternalEvent { }
}
