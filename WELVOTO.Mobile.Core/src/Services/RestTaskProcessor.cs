/*
 * Queues REST requests and sends them in the background, retrying failures until a per-task try
 * limit is reached. One shared instance holds the task list. AddTask stores a task and starts a
 * processing pass; Process takes the pending tasks, sends those without pending dependencies in
 * parallel batches, then sends the rest one by one, ordered by how many dependencies are still
 * pending. Upload tasks are not finished when their request returns: the platform upload callbacks
 * (StartUpload, UpdateUploadProgress, UploadCompleted, UploadFaulted) find them by the
 * operating-system upload id and complete or fail them. Events report task start, completion and
 * upload progress.
 */
using WELVOTO.Mobile.Core.State;
using WELVOTO.Mobile.Core.Utils;
using WELVOTO.Mobile.Models;
using Microsoft.AspNet.SignalR.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using WELVOTO.Mobile.Core.Services.Models;

namespace WELVOTO.Mobile.Core.Services
{
    public sealed class RestTaskProcessor
    {
        /// <summary>
        /// Tasks whose TryCount has reached this value are no longer picked up by Process or
        /// GetPendingItemIds, and they no longer block tasks that depend on them, until
        /// ResetFailedTasks zeroes their counts.
        /// </summary>
        public static readonly int MAXIMUM_TRY_COUNT = 60;
        private static readonly int MAXIMUM_PARALLEL_TASKS = 10;
        private readonly ITaskList<RestTaskInfo> _taskList;

        /// <summary>
        /// Lets only one AddTask run at a time, so each add, its _lastAddedTaskId write and its
        /// TaskStarted event happen together.
        /// </summary>
        private readonly System.Threading.SemaphoreSlim _addTaskSemaphore = new System.Threading.SemaphoreSlim(1, 1);
        /// <summary>
        /// Process reads this after a pass to find a task added after that pass took its snapshot
        /// of pending tasks.
        /// </summary>
        private Guid? _lastAddedTaskId = null;

        public event EventHandler<RestTaskInfo> TaskStartedEventHandler;
        public event EventHandler<RestTaskInfo> TaskCompletedEventHandler;

        public event EventHandler<UploadSummary> UploadStartedEventHandler;
        public event EventHandler<UploadSummary> UploadProgressUpdatedEventHandler;
        public event EventHandler<UploadSummary> UploadFaultedEventHandler;
        public event EventHandler<UploadSummary> UploadAlreadyExistsEventHandler;

        public static RestTaskProcessor Instance { get; } = new RestTaskProcessor();
        private RestTaskProcessor()
        {
            _taskList = new TaskList<RestTaskInfo>();
            // The constructor starts a first pass without awaiting it, so tasks already in the
            // list are sent without waiting for a new AddTask.
            var t = Task.Run(async () => await Process());
        }

        /// <summary>
        /// Acts as a flag: 1 while a Process pass runs, 0 otherwise. It is set and cleared with
        /// Interlocked.Exchange.
        /// </summary>
        private int _processLockCount = 0;

        public async Task AddTask(RestTaskInfo task)
        {
            await _addTaskSemaphore.WaitAsync();
            try
            {
                await _taskList.Add(task);
                _lastAddedTaskId = task.Id;
                TaskStartedEventHandler?.Invoke(this, task);
                // If a pass is already running, this new Process call returns at once. The running
                // pass then picks up the new task through its _lastAddedTaskId check.
                if (!task.InProcess)
                {
                    var t = Task.Run(async () => await Process());
                }
            }
            finally
            {
                _addTaskSemaphore.Release();
            }
        }
        public async Task<RestTaskInfo> GetTask(Guid taskId)
        {
            return await _taskList.Get(taskId);
        }
        public async Task<IReadOnlyCollection<RestTaskInfo>> GetTasks()
        {
            return await _taskList.GetAll();
        }
        public async Task<IReadOnlyCollection<RestTaskInfo>> GetTasks(Func<RestTaskInfo, bool> predicate)
        {
            return await _taskList.GetMany(predicate);
        }
        public async Task<bool> AnyTasks(Func<RestTaskInfo, bool> predicate)
        {
            return await _taskList.Any(predicate);
        }
        public async Task<List<Guid>> GetPendingItemIds()
        {
            // Returns one entry per eligible task, so an item with several queued tasks appears
            // more than once. Completed tasks and tasks at the try limit are left out.
            return (await _taskList.GetMany(t => t.ItemId.HasValue && !t.Completed && t.TryCount < MAXIMUM_TRY_COUNT)).Select(t => t.ItemId.Value).ToList();
        }

        public async Task ResetFailedTasks()
        {
            // Picks up tasks that have failed at least once or have used up their tries. Once both
            // counters are zero, the next Process pass sends them again. This method does not
            // start that pass itself.
            var failedTasks = await _taskList.GetMany(t => !t.Completed && (t.FailedCount > 0 || !(t.TryCount < MAXIMUM_TRY_COUNT)));
            foreach (var failedTask in failedTasks)
            {
                failedTask.FailedCount = 0;
                failedTask.TryCount = 0;
                await _taskList.Update(failedTask);
            }
        }

        public async Task Process()
        {
            // Only the caller that changes the flag from 0 to 1 runs the pass; any call made
            // during it returns at once.
            if (System.Threading.Interlocked.Exchange(ref _processLockCount, 1) != 0)
                return;
            var processNewTasks = false;
            try
            {
                var pendingTasks = await _taskList.GetMany(t => !t.Completed && t.TryCount < MAXIMUM_TRY_COUNT);
                if (pendingTasks.Count > 0)
                {
                    // Nothing is tried while the server cannot be reached, so no TryCount is spent
                    // during offline periods.
                    if (await Common.CanContactServer())
                    {
                        var pendingTaskIds = pendingTasks.Select(t => t.Id).ToList();
                        // deal with tasks without pending dependencies first
                        var independentTasks = pendingTasks.Where(t => t.DependentTaskIds == null || t.DependentTaskIds.Count == 0 || !t.DependentTaskIds.Any(id => pendingTaskIds.Contains(id))).ToList();
                        // Example: A has no dependencies, B depends on A, and C depends on B. Only
                        // A is independent, so A is the only task sent in parallel here.
                        await ProcessTasksInParallel(independentTasks);


                        // ProcessTask sets Completed on these same objects, so tasks that just
                        // succeeded drop out here. In the example, only B and C remain.
                        var tasksToProcess = pendingTasks.Where(t => !t.Completed).ToList();
                        if (tasksToProcess.Count > 0)
                        {
                            var tasksToProcessIds = tasksToProcess.Select(t => t.Id).ToList();
                            // Now order pending tasks by the number of dependent tasks that are pending
                            tasksToProcess = tasksToProcess.OrderBy(t => t.DependentTaskIds == null ? 0 : t.DependentTaskIds.Count(id => tasksToProcessIds.Contains(id))).ToList();

                            foreach (var task in tasksToProcess)
                            {
                                await ProcessTask(task);
                            }
                        }

                        // A task added during this pass is missing from pendingTaskIds. If it is
                        // still pending, another pass is scheduled.
                        if (_lastAddedTaskId.HasValue && !pendingTaskIds.Contains(_lastAddedTaskId.Value))
                        {
                            var task = await _taskList.Get(_lastAddedTaskId.Value);
                            if (task != null && !task.Completed && task.TryCount < MAXIMUM_TRY_COUNT)
                            {
                                processNewTasks = true;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                System.Threading.Interlocked.Exchange(ref _processLockCount, 0);
                // The flag is cleared first so this new call can take it. The call is not awaited.
                if (processNewTasks)
                    Process();
            }
        }

        

        private async Task ProcessTasksInParallel(IList<RestTaskInfo> tasksToProcess)
        {
            if (tasksToProcess == null || tasksToProcess.Count == 0)
                return;

            // Example: 23 tasks run as three batches of 10, 10 and 3. Each batch must finish
            // before the next one starts.
            for (int i = 0; i < tasksToProcess.Count; i += MAXIMUM_PARALLEL_TASKS)
            {
                await Task.WhenAll(tasksToProcess.Skip(i).Take(MAXIMUM_PARALLEL_TASKS).Select(async task =>
                {
                    try
                    {
                        // Each task's exception is caught here, so one failing task does not stop
                        // WhenAll or end the batch loop.
                        await ProcessTask(task);
                    }
                    catch (Exception)
                    {
                    }
                }));
            }
        }

        private async Task ProcessTask(RestTaskInfo task)
        {
            if (task == null)
                return;
            // InProcess tasks are skipped, so a task is never sent twice at once. This also covers
            // uploads still waiting for their platform callback.
            if (!task.InProcess && !task.Completed && task.TryCount <= MAXIMUM_TRY_COUNT)
            {
                var hasDependency = await TaskHasDependencies(task);
                if (!hasDependency)
                {
                    // InProcess and the higher TryCount are saved before sending. A crash during
                    // the request still counts as a try.
                    task.InProcess = true;
                    task.TryCount++;
                    await _taskList.Update(task);
                    try
                    {
                        await RestService.SendRequest(task);
                        // For uploads, only the transfer has started at this point. The task stays
                        // InProcess until UploadCompleted or UploadFaulted.
                        if (!task.IsUpload)
                        {
                            task.Completed = true;
                            task.InProcess = false;
                            await _taskList.Delete(task.Id);
                            TaskCompletedEventHandler?.Invoke(this, task);
                        }
                    }
                    catch (InvalidOperationException iOe)
                    {
                        // Listed messages count as success. The task is deleted, but unlike the
                        // normal success path no TaskCompleted event is raised.
                        if (task.ErrorMessagesTreatAsSuccess != null && task.ErrorMessagesTreatAsSuccess.Contains(iOe.Message))
                        {
                            // treat the message as success - we cannot reprocess
                            task.Completed = true;
                            task.InProcess = false;
                            await _taskList.Delete(task.Id);
                        }
                        else
                        {
                            task.FailedCount++;
                            // Undoing both increments means repeated permission failures never use
                            // up the task's tries.
                            if (iOe.Message.Contains("Authorization") && iOe.Message.Contains("denied"))
                            {
                                // do not increase the failed count on permission denied errors
                                task.FailedCount--;
                                task.TryCount--;

                                // Only tasks owned by the current device user get the stored
                                // header values replaced by current credentials, so the next try
                                // uses a fresh token.
                                if (task.UserId != Guid.Empty && task.UserId == DeviceSettings.Instance.UserId && task.Headers != null)
                                {
                                    // try to fix token
                                    if (task.Headers.ContainsKey("Authorization"))
                                    {
                                        if (DeviceSettings.Instance.AccessTokenResponse?.AccessToken != null)
                                            task.Headers["Authorization"] = "bearer " + DeviceSettings.Instance.AccessTokenResponse.AccessToken;
                                    }
                                    if (task.Headers.ContainsKey("auth-token"))
                                    {
                                        if (!String.IsNullOrEmpty(DeviceSettings.Instance.AuthToken))
                                            task.Headers["auth-token"] = DeviceSettings.Instance.AuthToken;
                                    }
                                }
                            }
                            else if (iOe.Message == "Post.PermissionDeniedToUpdatePost")
                            {
                                // do not count failures that require a re-login for the user
                                task.FailedCount--;
                                task.TryCount--;
                            }
                            else 
                            {
                                // For an update rejected because the post is missing, a
                                // create-post request for the same item is built and sent at once.
                                // It is not added to the task list. "Post.AlreadyCreated" counts
                                // as success for it. The update keeps its counts and is retried on
                                // a later pass.
                                if (iOe.Message == "Post.NotCreated" && task.ItemId.HasValue)
                                {
                                    // The post has not been created yet - hence the update failed
                                    // Add a dependent task to retry the post creation

                                    // Retry posting
                                    if (DeviceSettings.Instance.Instantiated)
                                    {

                                        // The route depends on the app mode; the item id fills the
                                        // {0} placeholder.
                                        var uri = DeviceSettings.Instance.IsParentApp ? "proxy/{0}" : "post/{0}";
                                        // Add the create new post task
                                        var dependentTask = new RestTaskInfo(
                                            task.UserId,
                                            uri,
                                            HttpMethod.Post,
                                            task.ItemId,
                                            urlParameters: task.ItemId.ToString());
                                        dependentTask.ErrorMessagesTreatAsSuccess = new[] { "Post.AlreadyCreated" };
                                        // Now process the dependent task
                                        await ProcessTask(dependentTask);

                                        // do not count failures that require retries
                                        task.FailedCount--;
                                        task.TryCount--;
                                    }
                                }
                                else if (task.RestUrl == "post/{0}" && task.Method == HttpMethod.Post)
                                {
                                    // In the parent app, a create-post task that failed on
                                    // "post/{0}" is pointed at "proxy/{0}" and is not charged a
                                    // try.
                                    if (DeviceSettings.Instance.Instantiated && DeviceSettings.Instance.IsParentApp)
                                    {
                                        // Update task
                                        task.RestUrl = "proxy/{0}";
                                        // Do not count failures that require retries
                                        task.FailedCount--;
                                        task.TryCount--;
                                    }
                                }
                            }
                            // Every unmatched error reaches this point with FailedCount and
                            // TryCount each up by one. The task is saved and retried on a later
                            // pass.
                            task.InProcess = false;
                            task.ErrorMessages += iOe.ToString();
                            await _taskList.Update(task);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Other exceptions keep the TryCount increment, so a task that fails every
                        // time stops being picked after MAXIMUM_TRY_COUNT passes.
                        task.InProcess = false;
                        task.FailedCount++;
                        task.ErrorMessages += ex.ToString();
                        await _taskList.Update(task);
                        // Retry this task later
                    }
                }
            }
        }

        /// <summary>
        /// Links the platform upload id to the task. The progress, completion and fault callbacks
        /// find the task only by this id.
        /// </summary>
        public async Task StartUpload(Guid taskId, string osTaskId)
        {
            var task = await _taskList.Get(taskId);
            if (task != null)
            {
                task.OperatingSystemTaskId = osTaskId;
                UploadStartedEventHandler?.Invoke(this, new UploadSummary
                {
                    TaskId = task.Id,
                    ItemId = task.ItemId ?? Guid.Empty,
                    UploadReference = task.OperatingSystemTaskId,
                    Progress = 0,
                });
            }
        }
        public async Task UpdateUploadProgress(string osTaskId, double progress)
        {
            var task = await _taskList.Get(t => t.OperatingSystemTaskId == osTaskId);
            if (task != null)
            {
                UploadProgressUpdatedEventHandler?.Invoke(this, new UploadSummary
                {
                    TaskId = task.Id,
                    ItemId = task.ItemId ?? Guid.Empty,
                    UploadReference = task.OperatingSystemTaskId,
                    Progress = progress,
                });
            }
        }
        /// <summary>
        /// The reference is the last entry of task.Values, so Values must not be empty; Last()
        /// throws on an empty sequence.
        /// </summary>
        public void UploadAlreadyExists(RestTaskInfo task)
        {
            if (task != null)
            {
                UploadAlreadyExistsEventHandler?.Invoke(this, new UploadSummary
                {
                    TaskId = task.Id,
                    ItemId = task.ItemId ?? Guid.Empty,
                    UploadReference = task.Values.Last(),
                    Progress = 0,
                });
            }
        }
        /// <summary>
        /// Completes an upload task started by ProcessTask. Progress 1 marks it finished for
        /// listeners, and RestService.Cleanup runs last, after the task is deleted.
        /// </summary>
        public async Task UploadCompleted(string osTaskId)
        {
            var task = await _taskList.Get(t => t.OperatingSystemTaskId == osTaskId);
            if (task != null)
            {
                // remove this task from the processing list
                task.Completed = true;
                task.InProcess = false;
                await _taskList.Delete(task.Id);
                TaskCompletedEventHandler?.Invoke(this, task);

                UploadProgressUpdatedEventHandler?.Invoke(this, new UploadSummary
                {
                    TaskId = task.Id,
                    ItemId = task.ItemId ?? Guid.Empty,
                    UploadReference = task.OperatingSystemTaskId,
                    Progress = 1,
                });

                RestService.Cleanup(task);
            }
        }
        /// <summary>
        /// A null error never matches the treat-as-success list, so it always goes to the failure
        /// path.
        /// </summary>
        public async Task UploadFaulted(string osTaskId, string error)
        {
            var task = await _taskList.Get(t => t.OperatingSystemTaskId == osTaskId);
            if (task != null)
            {
                if (error != null && task.ErrorMessagesTreatAsSuccess != null && task.ErrorMessagesTreatAsSuccess.Contains(error))
                {
                    // treat the message as success - we cannot reprocess
                    task.Completed = true;
                    task.InProcess = false;
                    // UploadCompleted looks the task up again, deletes it and raises its
                    // completion events.
                    await UploadCompleted(task.OperatingSystemTaskId);
                }
                else
                {
                    // Clearing InProcess lets the next Process pass send the upload again, as long
                    // as TryCount stays below the limit.
                    task.Completed = false;
                    task.InProcess = false;
                    task.FailedCount++;
                    task.ErrorMessages += error;
                    await _taskList.Update(task);

                    UploadFaultedEventHandler?.Invoke(this, new UploadSummary
                    {
                        TaskId = task.Id,
                        ItemId = task.ItemId ?? Guid.Empty,
                        UploadReference = task.OperatingSystemTaskId,
                        Progress = 0,
                    });
                }
            }
        }

        /// <summary>
        /// Dependency ids missing from the list, for example deleted after success, count as
        /// satisfied. Dependencies at the try limit do not block, and a task that lists itself is
        /// ignored.
        /// </summary>
        private async Task<bool> TaskHasDependencies(RestTaskInfo task)
        {
            if (task.DependentTaskIds == null || task.DependentTaskIds.Count == 0)
                return false;
            var dependentTasks = await _taskList.GetMany(t => task.DependentTaskIds.Contains(t.Id));
            if (dependentTasks.Any(t => t.Id != task.Id && !t.Completed && t.TryCount < MAXIMUM_TRY_COUNT))
                return true;
            return false;
        }
    }
}
