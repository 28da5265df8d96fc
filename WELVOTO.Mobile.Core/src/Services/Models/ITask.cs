using System;

namespace WELVOTO.Mobile.Core.Services.Models
{
    /// <summary>
    /// A queued task as TaskList and TaskStore keep it.
    /// </summary>
    public interface ITask
    {
        Guid Id { get; set; }
        bool InProcess { get; set; }
    }
}
