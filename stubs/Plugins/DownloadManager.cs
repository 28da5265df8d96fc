// Stand-in for Xam.Plugins.DownloadManager (not served here): the phone's download service. A download really
// fetches its URL over HTTP, in the background, into the path that PathNameForDownloadedFile gives (by default the
// Downloads folder under the data folder named by CAPTURE_DATA_DIR), and moves its Status from PENDING through
// RUNNING to COMPLETED, FAILED or CANCELED.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Plugin.DownloadManager.Abstractions;

namespace Plugin.DownloadManager.Abstractions
{
    public enum DownloadFileStatus { INITIALIZED, PENDING, RUNNING, PAUSED, COMPLETED, CANCELED, FAILED }

    public interface IDownloadFile
    {
        string Url { get; }
        DownloadFileStatus Status { get; }
    }

    public interface IDownloadManager
    {
        event NotifyCollectionChangedEventHandler CollectionChanged;
        Func<IDownloadFile, string> PathNameForDownloadedFile { get; set; }
        IDownloadFile CreateDownloadFile(string url);
        void Start(IDownloadFile file, bool mobileNetworkAllowed);
        void Abort(IDownloadFile file);
    }
}

namespace Plugin.DownloadManager
{
    public static class CrossDownloadManager
    {
        public static IDownloadManager Current { get; } = new HttpDownloadManager();

        class DownloadFile : IDownloadFile
        {
            public DownloadFile(string url)
            {
                Url = url;
            }

            public string Url { get; }
            public DownloadFileStatus Status { get; set; } = DownloadFileStatus.INITIALIZED;
            public CancellationTokenSource Cancel { get; } = new CancellationTokenSource();
        }

        class HttpDownloadManager : IDownloadManager
        {
            static readonly HttpClient Client = new HttpClient();
            readonly List<IDownloadFile> _queue = new List<IDownloadFile>();

            public event NotifyCollectionChangedEventHandler CollectionChanged;

            public Func<IDownloadFile, string> PathNameForDownloadedFile { get; set; }

            public IDownloadFile CreateDownloadFile(string url) => new DownloadFile(url);

            /// <summary>
            /// mobileNetworkAllowed is ignored here, while the plugin uses it to keep a download
            /// off the mobile network. Only a file made by CreateDownloadFile can be started, since
            /// the cast below needs this stub's own class.
            /// </summary>
            public void Start(IDownloadFile file, bool mobileNetworkAllowed)
            {
                var download = (DownloadFile)file;
                var path = PathNameForDownloadedFile?.Invoke(file) ?? DefaultPath(file);
                download.Status = DownloadFileStatus.PENDING;
                Change(NotifyCollectionChangedAction.Add, file);
                Task.Run(async () =>
                {
                    try
                    {
                        download.Status = DownloadFileStatus.RUNNING;
                        using (var response = await Client.GetAsync(file.Url, download.Cancel.Token))
                        {
                            response.EnsureSuccessStatusCode();
                            Directory.CreateDirectory(Path.GetDirectoryName(path));
                            using (var target = File.Create(path))
                            {
                                await response.Content.CopyToAsync(target);
                            }
                        }
                        download.Status = download.Cancel.IsCancellationRequested ? DownloadFileStatus.CANCELED : DownloadFileStatus.COMPLETED;
                    }
                    catch (Exception)
                    {
                        download.Status = download.Cancel.IsCancellationRequested ? DownloadFileStatus.CANCELED : DownloadFileStatus.FAILED;
                    }
                    Change(NotifyCollectionChangedAction.Remove, file);
                });
            }

            public void Abort(IDownloadFile file)
            {
                if (file is DownloadFile download)
                {
                    download.Cancel.Cancel();
                    download.Status = DownloadFileStatus.CANCELED;
                }
            }

            void Change(NotifyCollectionChangedAction action, IDownloadFile file)
            {
                int index;
                lock (_queue)
                {
                    if (action == NotifyCollectionChangedAction.Add)
                    {
                        _queue.Add(file);
                        index = _queue.Count - 1;
                    }
                    else
                    {
                        index = _queue.IndexOf(file);
                        _queue.RemoveAt(index);
                    }
                }
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(action, file, index));
            }

            static string DefaultPath(IDownloadFile file)
            {
                var dataDir = Environment.GetEnvironmentVariable("CAPTURE_DATA_DIR");
                if (string.IsNullOrEmpty(dataDir))
                    dataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Capture");
                return Path.Combine(dataDir, "Downloads", Path.GetFileName(new Uri(file.Url).LocalPath));
            }
        }
    }
}
