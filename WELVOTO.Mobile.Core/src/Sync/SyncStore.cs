/*
 * Holds the id of the last applied change as a lazily loaded singleton backed by the local-machine
 * cache of LocalStorage, which must already be initialised. Callers await Instance, which loads
 * the stored value once. After that, LastChangeId is read or set synchronously. Setting it to a
 * non-empty value writes through to storage.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using WELVOTO.Mobile.Models; 

namespace WELVOTO.Mobile.Core.Sync
{
    public class SyncStore
    {
        /// <summary>
        /// Guards the first load, so concurrent awaiters of Instance run Initialise only once.
        /// </summary>
        private static readonly SemaphoreSlim _initialiseSemaphore = new SemaphoreSlim(1, 1);
        private static readonly SyncStore _instance = new SyncStore();

        private bool _isInitialised = false;

        private string _lastChangeId;
        private readonly string _lastChangeIdKey = "LastChange";

        private SyncStore() { }

        public string LastChangeId
        {
            get
            {
                return _lastChangeId;
            }
            set
            {
                _lastChangeId = value;
                // A null or empty value takes the delete path instead of storing an empty string.
                if (!string.IsNullOrEmpty(value))
                {
                    LocalStorage.SaveByKeyToCache(_lastChangeIdKey, value);
                }
                else
                {
                    LocalStorage.DeleteByKeyFromCache(_lastChangeIdKey);
                }
            }
        }

        public static Task<SyncStore> Instance => GetInitialisedInstance(_instance);

        private async Task Initialise()
        {
            _lastChangeId = await LocalStorage.GetByKeyFromCacheAsync<string>(_lastChangeIdKey);
        }

        private static async Task<SyncStore> GetInitialisedInstance(SyncStore instance)
        {
            // Fast path: once the value is loaded, Instance returns without touching the
            // semaphore.
            if (!instance._isInitialised)
            {
                await _initialiseSemaphore.WaitAsync();

                try
                {
                    // Checked again inside the semaphore, so a caller that waited behind the first
                    // loader skips a second load.
                    if (!instance._isInitialised)
                    {
                        await instance.Initialise();
                        // Set only after the stored value has been read, so no caller gets an
                        // instance whose value has not been loaded yet.
                        instance._isInitialised = true;
                    }
                }
                finally
                {
                    _initialiseSemaphore.Release();
                }
            }

            return instance;
        }
    }
}
