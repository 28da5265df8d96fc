/*
 * Keeps an in-memory list of tasks mirrored to a persistent store, with each public operation run
 * under a single-slot semaphore. Writes change the list and then save or delete the stored entry
 * for the task's Id. Every operation except Add first runs SyncFromStorage, which merges stored
 * tasks into the list on its first successful run. Reads return immutable snapshots.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WELVOTO.Mobile.Core.Services.Models;

namespace WELVOTO.Mobile.Core.Services
{
    public class TaskList<TTask> : ITaskList<TTask> where TTask : ITask
    {
        #region Fields

        /// <summary>
        /// Stays 0 until a load from storage starts; it is reset to 0 only when that load throws.
        /// </summary>
        private int _syncFromStorageCount;
        private readonly ITaskStore<TTask> _store;
        private readonly List<TTask> _taskList;
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        #endregion Fields

        #region Constructors

        public TaskList()
        {
            _store = new TaskStore<TTask>();
            _taskList = new List<TTask>();
        }

        #endregion Constructors

        #region API

        public async Task Add(TTask task)
        {
            if (task == null) return;
            await _semaphore.WaitAsync();
            try
            {
                _taskList.Add(task);
                await _store.Save(task);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task Update(TTask task)
        {
            if (task == null) return;
            await _semaphore.WaitAsync();
            try
            {
                // Syncing first means a task that exists only in storage is found and replaced
                // below, not added a second time.
                await SyncFromStorage();
                var index = _taskList.FindIndex(t => t.Id == task.Id);

                // An unknown Id becomes an insert, so updating a task that was never added still
                // lists and saves it.
                if (index == -1)
                {
                    _taskList.Add(task);
                }
                else
                {
                    _taskList[index] = task;
                }
                await _store.Save(task);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task Delete(Guid taskId)
        {
            await _semaphore.WaitAsync();
            try
            {
                await SyncFromStorage();
                // Every in-memory entry with that Id is removed before the stored copy is deleted.
                _taskList.RemoveAll(t => t.Id == taskId);
                await _store.Delete(taskId);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<TTask> Get(Guid taskId)
        {
            return await Get(t => t.Id == taskId);
        }

        /// <summary>
        /// The predicate runs while the semaphore is held, so calling back into this TaskList from
        /// it would wait forever.
        /// </summary>
        public async Task<TTask> Get(Func<TTask, bool> predicate)
        {
            await _semaphore.WaitAsync();
            try
            {
                await SyncFromStorage();
                return _taskList.FirstOrDefault(predicate);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<IReadOnlyCollection<TTask>> GetAll()
        {
            await _semaphore.WaitAsync();
            try
            {
                await SyncFromStorage();
                // The copy keeps later changes to the list from reaching the caller, and no one
                // iterates the shared list outside the lock.
                return _taskList.ToImmutableList();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<IReadOnlyCollection<TTask>> GetMany(Func<TTask, bool> predicate)
        {
            await _semaphore.WaitAsync();
            try
            {
                await SyncFromStorage();
                return _taskList.Where(predicate).ToImmutableList();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<bool> Any(Func<TTask, bool> predicate)
        {
            await _semaphore.WaitAsync();
            try
            {
                await SyncFromStorage();
                return _taskList.Any(predicate);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        #endregion API

        #region Utilities

        private async Task SyncFromStorage()
        {
            // Exchange returns the old value, so only the first call loads; later calls see 1 and
            // skip.
            if (Interlocked.Exchange(ref _syncFromStorageCount, 1) == 0)
            {
                try
                {
                    var storedTasks = await _store.GetAll();
                    if (storedTasks != null)
                    {
                        foreach (var task in storedTasks)
                        {
                            // A task already in memory wins over its stored copy.
                            if (_taskList.All(t => t.Id != task.Id))
                            {
                                // A task that was stored mid-run is not left flagged as in process
                                // after loading.
                                task.InProcess = false;
                                _taskList.Add(task);
                            }
                        }
                    }
                }
                catch
                {
                    // The flag is cleared so the next call tries again; the error is swallowed and
                    // callers carry on with the in-memory list.
                    Interlocked.Exchange(ref _syncFromStorageCount, 0);
                }
            }
        }
        #endregion Utilities
    }
}
