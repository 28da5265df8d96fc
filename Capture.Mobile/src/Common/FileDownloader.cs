/*
 * Downloads a URL into the image helper's downloads directory with the cross-platform download
 * manager. It polls the status until the download stops, then opens the file with the platform
 * launcher only if it completed. GetPath builds the local path and is also set as the manager's
 * naming callback, so the path opened is the one the manager saves to.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.DownloadManager;
using Plugin.DownloadManager.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;

using WELVOTO.Mobile.Core.DependencyServices;

namespace Capture.Mobile.Common
{
    public class FileDownloader : IFileDownloader
    {
        readonly IImageHelper _imageHelper;

        public FileDownloader()
        {
            _imageHelper = DependencyService.Get<IImageHelper>(DependencyFetchTarget.GlobalInstance);
        }

        public async Task DownloadFile(string url)
        {
            var dm = CrossDownloadManager.Current;

            var file = dm.CreateDownloadFile(url);

            var filename = GetPath(file);

            // This callback is set on the shared manager before Start and is replaced on each
            // call, so the manager stores the file at the same path held in filename.
            CrossDownloadManager.Current.PathNameForDownloadedFile =
                GetPath;

            dm.Start(file, true);

            var download = true;
            while (download)
            {
                // Polls every two seconds; the loop ends on completed, cancelled or failed, and
                // the file is opened only when completed.
                await Task.Delay(2000);
                download = IsDownloading(file);
            }

            if (file.Status != DownloadFileStatus.COMPLETED) return;

            await Launcher.OpenAsync(new OpenFileRequest { File = new ReadOnlyFile(filename) });
        }

        string GetPath(IDownloadFile file)
        {
            // Only the last segment of the URL is kept, so two URLs ending in the same name map to
            // the same local file.
            var name = Path.GetFileName(file.Url);
            return Path.Combine(_imageHelper.GetDownloadFilesDirectory(), name);
        }

        /// <summary>
        /// Returns false for null, which ends the polling loop; an unlisted status throws
        /// ArgumentOutOfRangeException, and that exception leaves DownloadFile.
        /// </summary>
        static bool IsDownloading(IDownloadFile file)
        {
            if (file == null) return false;

            switch (file.Status)
            {
                case DownloadFileStatus.INITIALIZED:
                // A paused download counts as still downloading, so the loop keeps polling it.
                case DownloadFileStatus.PAUSED:
                case DownloadFileStatus.PENDING:
                case DownloadFileStatus.RUNNING:
                    return true;
                case DownloadFileStatus.COMPLETED:
                case DownloadFileStatus.CANCELED:
                case DownloadFileStatus.FAILED:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
