/*
 * Carries a new avatar background colour string for an employee id, which EmployeeStore applies to
 * the cached summary.
 */
using System;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Employees.Events
{
    public class AvatarBackgroundUpdated : Event
    {
        public readonly string Color;

        public AvatarBackgroundUpdated(Guid id, string color)
        {
            Id = id;
            Color = color;
        }
    }
}
