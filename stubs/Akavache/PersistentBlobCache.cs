// Stand-in for Akavache.Sqlite3's persistent cache (not served here): one JSON file per key in the cache's folder,
// with an in-memory copy of all entries read once when the cache is opened.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Newtonsoft.Json;

namespace Akavache.Sqlite3
{
    public class SQLitePersistentBlobCache : ISecureBlobCache
    {
        private class Entry
        {
            public string Key { get; set; }
            public string Type { get; set; }
            public string Json { get; set; }
        }

        private readonly object _lock = new object();
        private readonly string _folder;
        private readonly Dictionary<string, Entry> _entries = new Dictionary<string, Entry>();

        /// <summary>
        /// Takes a folder and keeps one JSON file per key in it, where Akavache's class takes the
        /// path of a single SQLite database file.
        /// </summary>
        public SQLitePersistentBlobCache(string folder)
        {
            _folder = folder;
            Directory.CreateDirectory(folder);
            foreach (var file in Directory.GetFiles(folder, "*.json"))
            {
                var entry = JsonConvert.DeserializeObject<Entry>(File.ReadAllText(file));
                _entries[entry.Key] = entry;
            }
        }

        public IObservable<Unit> InsertObject<T>(string key, T value)
        {
            return InsertAllObjects(new Dictionary<string, T> { { key, value } });
        }

        public IObservable<Unit> InsertAllObjects<T>(IDictionary<string, T> keyValuePairs)
        {
            lock (_lock)
            {
                foreach (var pair in keyValuePairs)
                {
                    var entry = new Entry { Key = pair.Key, Type = typeof(T).FullName, Json = JsonConvert.SerializeObject(pair.Value) };
                    File.WriteAllText(PathOf(pair.Key), JsonConvert.SerializeObject(entry));
                    _entries[pair.Key] = entry;
                }
            }
            return Observable.Return(Unit.Default);
        }

        public IObservable<T> GetObject<T>(string key)
        {
            lock (_lock)
            {
                if (!_entries.TryGetValue(key, out var entry))
                    return Observable.Throw<T>(new KeyNotFoundException($"The given key '{key}' was not present in the cache."));
                return Observable.Return(JsonConvert.DeserializeObject<T>(entry.Json));
            }
        }

        public IObservable<IEnumerable<T>> GetAllObjects<T>()
        {
            lock (_lock)
            {
                return Observable.Return(_entries.Values.Where(e => e.Type == typeof(T).FullName)
                    .Select(e => JsonConvert.DeserializeObject<T>(e.Json)).ToList().AsEnumerable());
            }
        }

        public IObservable<Unit> Invalidate(string key)
        {
            lock (_lock)
            {
                if (_entries.Remove(key))
                    File.Delete(PathOf(key));
            }
            return Observable.Return(Unit.Default);
        }

        public IObservable<Unit> InvalidateObject<T>(string key)
        {
            return Invalidate(key);
        }

        public IObservable<Unit> InvalidateAllObjects<T>()
        {
            lock (_lock)
            {
                foreach (var entry in _entries.Values.Where(e => e.Type == typeof(T).FullName).ToList())
                    Invalidate(entry.Key);
            }
            return Observable.Return(Unit.Default);
        }

        public IObservable<Unit> InvalidateAll()
        {
            lock (_lock)
            {
                foreach (var key in _entries.Keys.ToList())
                    Invalidate(key);
            }
            return Observable.Return(Unit.Default);
        }

        private string PathOf(string key)
        {
            return Path.Combine(_folder, Uri.EscapeDataString(key) + ".json");
        }
    }
}
