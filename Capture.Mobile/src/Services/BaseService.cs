/*
 * Builds queued REST tasks for derived services instead of sending requests directly. The three
 * convenience overloads all funnel into the full generic AddRestTask. That overload creates a
 * RestTaskInfo for the current device user and serialises any payload to JSON. It attaches upload
 * files, success-treated error messages and dependency ids only when each is non-empty. It then
 * hands the task to the shared RestTaskProcessor and returns the task id, which later tasks can
 * list as a dependency.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WELVOTO.Mobile.Core.Services;
using WELVOTO.Mobile.Core.Services.Models;
using Newtonsoft.Json;
using WELVOTO.Mobile.Core.State;
using System.Net.Http;

namespace Capture.Mobile.Services
{
    public abstract class BaseService
    {
        protected async Task<Guid> AddRestTask(string url, HttpMethod method, Guid itemId, List<Guid> dependentTaskIds = null, params string[] urlParameters)
        {
            // A typed null variable lets the generic overload infer TData as object; a literal
            // null argument gives the compiler nothing to infer from.
            object data = null;

            return await AddRestTask(url, method, itemId, data, dependentTaskIds, urlParameters);
        }

        protected async Task<Guid> AddRestTask<TData>(string url, HttpMethod method, Guid itemId, TData data, List<Guid> dependentTaskIds = null, params string[] urlParameters)
        {
            return await AddRestTask(url, method, itemId, data, null, dependentTaskIds, null, urlParameters);
        }

        protected async Task<Guid> AddRestTask(string url, HttpMethod method, Guid itemId, List<string> fileUploadPaths, List<Guid> dependentTaskIds = null, params string[] urlParameters)
        {
            // Same typed null, so the eight-argument generic overload can be chosen with TData as
            // object.
            object data = null;

            return await AddRestTask(url, method, itemId, data, fileUploadPaths, dependentTaskIds, null, urlParameters);
        }

        /// <summary>
        /// Empty lists and arrays are treated like null: each optional property is set only when it
        /// has at least one entry, otherwise it stays as the constructor left it.
        /// </summary>
        protected async Task<Guid> AddRestTask<TData>(string url, HttpMethod method, Guid itemId, TData data, List<string> fileUploadPaths, List<Guid> dependentTaskIds, string[] errorMessagesTreatAsSuccess, params string[] urlParameters)
        {
            var task = new RestTaskInfo(DeviceSettings.Instance.UserId, url, method, itemId, urlParameters: urlParameters);
            if (data != null)
            {
                // The payload travels as a JSON string; a null payload leaves Data unset.
                task.Data = JsonConvert.SerializeObject(data);
            }
            if (fileUploadPaths != null && fileUploadPaths.Count > 0)
            {
                task.IsUpload = true;
                task.FilePaths = fileUploadPaths;
            }
            if (errorMessagesTreatAsSuccess != null && errorMessagesTreatAsSuccess.Length > 0)
            {
                task.ErrorMessagesTreatAsSuccess = errorMessagesTreatAsSuccess;
            }
            if (dependentTaskIds != null && dependentTaskIds.Count > 0)
            {
                task.DependentTaskIds = dependentTaskIds;
            }

            // The returned Id identifies the queued task and can be passed in another task's
            // dependentTaskIds.
            await RestTaskProcessor.Instance.AddTask(task);

            return task.Id;
        }
    }
}
