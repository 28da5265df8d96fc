/*
 * Persistence contract for queued tasks: load all, save one, and delete one by its Guid.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WELVOTO.Mobile.Core.Services.Models;

namespace WELVOTO.Mobile.Core.Services
{
    public interface ITaskStore<TTask> where TTask : ITask
    {
        Task<List<TTask>> GetAll();
        Task Save(TTask task);
        Task Delete(Guid taskId);
    }
}
