using System;
using System.Linq;
using System.Threading.Tasks;
using WELVOTO.Mobile.Core.Extensions;
using WELVOTO.Mobile.Core.Services.Models;
using WELVOTO.Mobile.Core.State;

namespace WELVOTO.Mobile.Core.Services
{
    /// <summary>
    /// Sends one queued task to the API, at the task's URL under the device's API base URL, with
    /// the headers that the task was created with. A refused request throws
    /// InvalidOperationException with the server's message.
    /// </summary>
    public static class RestService
    {
        public static async Task SendRequest(RestTaskInfo task)
        {
            var url = DeviceSettings.Instance.ApiBaseUrl + task.RestUrl;
            // A copy, because the parameters are encoded in place and a failed task is saved for
            // its retry.
            var urlParameters = task.Values?.ToArray();

            using (var client = new DefaultHttpClient())
            {
                if (task.IsUpload)
                {
                    // The upload gets its own id, by which UploadFilesAsync reports its end to
                    // RestTaskProcessor.
                    task.OperatingSystemTaskId = Guid.NewGuid().ToString();
                    await RestTaskProcessor.Instance.StartUpload(task.Id, task.OperatingSystemTaskId);
                    await client.UploadFilesAsync<object>(task, url, task.FilePaths, urlParameters);
                }
                else
                {
                    await client.PostOrPutAsync(url: url, method: task.Method, jsonData: task.Data, headers: task.Headers, urlParameters: urlParameters);
                }
            }
        }

        /// <summary>
        /// Called when an upload has ended. Uploads here are sent straight from the app's own
        /// files, which PostService clears once their artifacts are stored on the server, so
        /// nothing is left to remove.
        /// </summary>
        public static void Cleanup(RestTaskInfo task)
        {
        }
    }
}
