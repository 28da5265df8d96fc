/*
 * Asynchronous list of queued tasks keyed by Guid. It adds, updates and deletes tasks, and fetches
 * them by id, by a predicate run against each TTask, or all at once.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WELVOTO.Mobile.Core.Services.Models;

namespace WELVOTO.Mobile.Core.Services
{
    public interface ITaskList<TTask> where TTask : ITask
    {
        Task Add(TTask task);
        Task Update(TTask task);
        Task Delete(Guid taskId);
        Task<TTask> Get(Guid taskId);
        Task<TTask> Get(Func<TTask, bool> predicate);
        Task<IReadOnlyCollection<TTask>> GetAll();
        Task<IReadOnlyCollection<TTask>> GetMany(Func<TTask, bool> predicate);
        Task<bool> Any(Func<TTask, bool> predicate);
    }
}
