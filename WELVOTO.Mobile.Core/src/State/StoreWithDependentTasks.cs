using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WELVOTO.Mobile.Core.Services;
using WELVOTO.Mobile.Models.Transport;

namespace WELVOTO.Mobile.Core.State
{
    /// <summary>
    /// A store whose changes are queued as REST tasks per item. Each item's queued tasks that are
    /// still pending are handed to the next task of that item as its dependencies, so an update
    /// is sent only after the item's create and earlier updates.
    /// </summary>
    public abstract class StoreWithDependentTasks<TState> : Store<TState>
        where TState : class, IStatefulItem
    {
        private readonly SemaphoreSlim _tasksSemaphore = new SemaphoreSlim(1, 1);
        private readonly Dictionary<Guid, List<Guid>> _pendingTaskIds = new Dictionary<Guid, List<Guid>>();

        /// <summary>
        /// Queues the item's create, which starts its list of pending tasks.
        /// </summary>
        protected async Task AddCreateTask(Guid itemId, Func<Task<Guid>> createTask)
        {
            await _tasksSemaphore.WaitAsync();
            try
            {
                var taskId = await createTask();
                _pendingTaskIds[itemId] = new List<Guid> { taskId };
            }
            finally
            {
                _tasksSemaphore.Release();
            }
        }

        /// <summary>
        /// Queues an update that depends on the item's tasks still waiting in the queue.
        /// </summary>
        protected async Task AddUpdateTaskWithDependencies(Guid itemId, Func<List<Guid>, Task<Guid>> updateTask)
        {
            await _tasksSemaphore.WaitAsync();
            try
            {
                var known = _pendingTaskIds.TryGetValue(itemId, out var ids) ? ids : new List<Guid>();
                var pending = (await RestTaskProcessor.Instance.GetTasks(t => known.Contains(t.Id) && !t.Completed)).Select(t => t.Id).ToList();
                var taskId = await updateTask(pending);
                _pendingTaskIds[itemId] = pending.Concat(new[] { taskId }).ToList();
            }
            finally
            {
                _tasksSemaphore.Release();
            }
        }
    }
}
