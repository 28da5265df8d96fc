// Stand-in for Akavache (not served here): the LocalMachine and Secure key-value caches, kept on this machine's disk
// under the folder named by CAPTURE_DATA_DIR (a fresh folder is a fresh install), one folder per application name
// and cache. Values are stored as JSON with the type they were inserted as; each call lands before it returns.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache.Sqlite3;

namespace Akavache
{
    public interface IBlobCache
    {
        IObservable<Unit> InsertObject<T>(string key, T value);
        IObservable<Unit> InsertAllObjects<T>(IDictionary<string, T> keyValuePairs);
        IObservable<T> GetObject<T>(string key);
        IObservable<IEnumerable<T>> GetAllObjects<T>();
        IObservable<Unit> Invalidate(string key);
        IObservable<Unit> InvalidateObject<T>(string key);
        IObservable<Unit> InvalidateAllObjects<T>();
        IObservable<Unit> InvalidateAll();
    }

    public interface ISecureBlobCache : IBlobCache
    {
    }

    public static class BlobCache
    {
        private static readonly object _lock = new object();
        private static string _applicationName = "Akavache";
        private static SQLitePersistentBlobCache _localMachine;
        private static SQLitePersistentBlobCache _secure;

        /// <summary>
        /// A different name opens a different store.
        /// </summary>
        public static string ApplicationName
        {
            get { return _applicationName; }
            set
            {
                lock (_lock)
                {
                    if (value != _applicationName)
                    {
                        _localMachine = _secure = null;
                    }
                    _applicationName = value;
                }
            }
        }

        public static IBlobCache LocalMachine => Open(ref _localMachine, "LocalMachine");

        public static ISecureBlobCache Secure => Open(ref _secure, "Secure");

        public static void EnsureInitialized()
        {
        }

        /// <summary>
        /// Every write is already on disk; the caches are closed, and the next use opens them again from disk.
        /// </summary>
        public static Task Shutdown()
        {
            lock (_lock)
            {
                _localMachine = _secure = null;
            }
            return Task.FromResult(true);
        }

        private static SQLitePersistentBlobCache Open(ref SQLitePersistentBlobCache cache, string name)
        {
            lock (_lock)
            {
                if (cache == null)
                {
                    var dataDir = Environment.GetEnvironmentVariable("CAPTURE_DATA_DIR");
                    if (string.IsNullOrEmpty(dataDir))
                        dataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Capture");
                    cache = new SQLitePersistentBlobCache(Path.Combine(dataDir, _applicationName, name));
                }
                return cache;
            }
        }
    }
}
