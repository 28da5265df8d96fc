/*
 * Event carrying a new EmployeePublishOption value from the shared enums, with the given id set as
 * the event Id.
 */
using System;
using WELVOTO.Mobile.Core.State;
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.State.Posts.Events
{
    public class EmployeePublishOptionUpdated : Event
    {
        public readonly EmployeePublishOption PublishOption;

        public EmployeePublishOptionUpdated(Guid id, EmployeePublishOption publishOption)
        {
            Id = id;
            PublishOption = publishOption;
        }
    }
}
