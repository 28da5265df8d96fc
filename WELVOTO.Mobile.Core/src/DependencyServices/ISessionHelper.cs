using System.Collections.Generic;
using WELVOTO.Mobile.Core.Services.Models;

namespace WELVOTO.Mobile.Core.DependencyServices
{
    /// <summary>
    /// Background upload session of the operating system (iOS). Returns the session's task id,
    /// which is handed to RestTaskProcessor.StartUpload.
    /// </summary>
    public interface ISessionHelper
    {
        string UploadFileAsync(RestTaskInfo task, string url, List<string> filePaths);
    }
}
