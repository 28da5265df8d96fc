/*
 * Stores serialized objects in two Akavache caches: the secure cache used by most methods, and the
 * local-machine cache used only by ClearLocalMachineStorage, SaveByKeyToCache and
 * GetByKeyFromCacheAsync. Init must run before any other member, because both cache fields stay
 * null until it assigns them. Methods that take an id build the key with Utility.MakeKey. An
 * object saved through SaveAsync is therefore read back through GetSingle and removed through
 * DeleteObject when the same type and id are given. Inside the try-wrapped methods, read failures
 * become default values or empty lists and write failures are swallowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;
using Newtonsoft.Json;

namespace WELVOTO.Mobile.Core.Sync
{
    public class LocalStorage
    {
        /// <summary>
        /// Secure (encrypted) Akavache cache; null until Init assigns it.
        /// </summary>
        private static IBlobCache _db;
        /// <summary>
        /// Per-machine cache holding values written by SaveByKeyToCache, such as the last change id
        /// that SyncStore keeps.
        /// </summary>
        private static IBlobCache _dbLocalMachine;
        private static readonly string _testguid = "28DE63AC-5B74-4FB6-B346-15ACD90D5813";

        public static void Init()
        {
            // The name is set before the caches are fetched, because Akavache uses the application
            // name to decide where its stores live.
            BlobCache.ApplicationName = "WELVOTO" + _testguid;
            _db = BlobCache.Secure;
            _dbLocalMachine = BlobCache.LocalMachine;
            BlobCache.EnsureInitialized();
        }
        public static void Shutdown()
        {
            // Blocks the calling thread until Akavache has flushed and closed its caches.
            BlobCache.Shutdown().Wait();
        }
        public static void ClearLocalMachineStorage()
        {
            // Clears only the local-machine cache, so the last change id saved by SyncStore goes
            // while entries in the secure cache remain.
            _dbLocalMachine.InvalidateAll();
        }

        public static void SaveByKeyToCache<T>(string key, T data)
        {
            // Null data or a null or empty key is dropped without any error.
            if (data != null && !string.IsNullOrEmpty(key))
            {
                try
                {
                    _dbLocalMachine.InsertObject(key, data);
                }
                catch (Exception)
                {
                }
            }
        }
        public static async Task<T> GetByKeyFromCacheAsync<T>(string key)
        {
            try
            {
                // A key that was never stored raises KeyNotFoundException, which becomes
                // default(T); for the string value that SyncStore reads, that is null.
                return await _dbLocalMachine.GetObject<T>(key);
            }
            catch (KeyNotFoundException)
            {
                return default(T);
            }
            catch (Exception)
            {
                return default(T);
            }
        }
        public static IObservable<Unit> DeleteByKeyFromCache(string key)
        {
            return _db.Invalidate(key);
        }

        public static async Task ClearAllData()
        {
            await _db.InvalidateAll();
        }

        public static async Task SaveAsync<T>(string id, T data)
        {
            if (!string.IsNullOrEmpty(id))
                await SaveByKeyAsync(Utility.MakeKey<T>(id), data);
        }

        public static async Task SaveByKeyAsync<T>(string key, T data)
        {
            if (data != null && !string.IsNullOrEmpty(key))
            {
                try
                {
                    await _db.InsertObject(key, data);
                }
                catch (Exception)
                {
                }
            }
        }

        public static void SaveByKey<T>(string key, T data)
        {
            if (data != null && !string.IsNullOrEmpty(key))
            {
                try
                {
                    // The returned observable is not awaited, so this method returns without
                    // waiting for the write.
                    _db.InsertObject(key, data);
                }
                catch (Exception)
                {
                }
            }
        }
        public static async Task SaveAllByKeyAsync<T>(Dictionary<string, T> data)
        {
            // A null or empty dictionary writes nothing; otherwise every entry is stored in one
            // call under its dictionary key.
            if (data != null && data.Count > 0)
            {
                try
                {
                    await _db.InsertAllObjects(data);
                }
                catch (Exception)
                {
                }
            }
        }


        // GET (Single)
        public static async Task<T> GetSingle<T>(string id)
        {
            // An empty id skips the lookup and yields default(T) directly.
            if (!string.IsNullOrEmpty(id))
            {
                return await GetSingleValueByKeyAsync<T>(Utility.MakeKey<T>(id));
            }
            return default(T);
        }
        public static async Task<T> GetSingleValueByKeyAsync<T>(string key)
        {
            try
            {
                return await _db.GetObject<T>(key);
            }
            catch (KeyNotFoundException)
            {
                return default(T);
            }
            catch (Exception)
            {
                // Any other failure, such as a stored value that cannot be read as T, also yields
                // default(T). A null result therefore does not tell a missing key from an
                // unreadable one.
                return default(T);
            }
        }

        // GET (Multiple)
        public static async Task<List<T>> GetObjects<T>()
        {
            try
            {
                // Collects every object Akavache holds for type T; a deserialization error yields
                // an empty list rather than a partial one.
                return (await _db.GetAllObjects<T>()).ToList();
            }
            catch (JsonSerializationException)
            {
                return new List<T>();
            }
            catch (Exception)
            {
                return new List<T>();
            }
        }

        // DELETE
        public static async Task DeleteAllObjectsByType<T>()
        {
            try
            {
                // Errors are swallowed, so the task completes even if the removal failed.
                await _db.InvalidateAllObjects<T>();
            }
            catch (Exception)
            {
            }

        }

        public static IObservable<Unit> DeleteObject<T>(string id)
        {
            // Builds the same key as SaveAsync and GetSingle, so passing the same type and id
            // removes that object.
            string key = Utility.MakeKey<T>(id);
            return _db.InvalidateObject<T>(key);
        }

        public static IObservable<Unit> DeleteForKey(string key)
        {
            return _db.Invalidate(key);
        }

        public static async Task<Unit> DeleteForKeyAsync(string key)
        {
            // Awaits the invalidation, so the caller resumes only after the key is removed.
            return await _db.Invalidate(key);
        }

    }
}
