/*
 * Stores tasks through LocalStorage, keyed by each task's Id as text, and returns an empty list
 * when nothing is stored.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;
using WELVOTO.Mobile.Core.Services.Models;
using WELVOTO.Mobile.Core.Sync;

namespace WELVOTO.Mobile.Core.Services
{
    internal sealed class TaskStore<TTask>
        : ITaskStore<TTask> where TTask : ITask
    {
        public async Task<List<TTask>> GetAll()
        {
            return await LocalStorage.GetObjects<TTask>() ?? new List<TTask>();
        }

        public async Task Save(TTask task)
        {
            // Null tasks are skipped because the key comes from task.Id.
            if (task == null) return;
            await LocalStorage.SaveAsync<TTask>(task.Id.ToString(), task);
        }

        public async Task Delete(Guid taskId)
        {
            await LocalStorage.DeleteObject<TTask>(taskId.ToString());
        }
    }
}
