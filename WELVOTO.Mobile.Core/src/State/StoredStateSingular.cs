using System.Threading;
using System.Threading.Tasks;
using WELVOTO.Mobile.Core.Sync;

namespace WELVOTO.Mobile.Core.State
{
    /// <summary>
    /// Represents a singular item that stores data in the file system.
    /// </summary>
    public abstract class StoredStateSingular<TState> : IStateSingular<TState>
        where TState : class
    {
        /// <summary>
        /// Shared by every singular store with the same TState, so their first loads run one at a
        /// time.
        /// </summary>
        private static readonly SemaphoreSlim _initialiseSemaphore = new SemaphoreSlim(1, 1);

        private readonly object _lock = new object();

        protected abstract string StorageKey { get; }

        private TState _state;

        private bool _isInitialised;

        protected StoredStateSingular()
        {
            _state = default(TState);
        }

        /// <summary>
        /// Gets the initialised instance of a store using an asynchronous task.
        /// </summary>
        /// <typeparam name="TStore">The type of store to retrieve.</typeparam>
        /// <param name="instance">The instance of the store to initialise.</param>
        /// <returns>The initialised store.</returns>
        protected static async Task<TStore> GetInitialisedInstance<TStore>(TStore instance) where TStore : StoredStateSingular<TState>
        {
            if (!instance._isInitialised)
            {
                await _initialiseSemaphore.WaitAsync();

                try
                {
                    // Re-checked after waiting because another caller may already have loaded this
                    // instance.
                    if (!instance._isInitialised)
                    {
                        await instance.Initialise();
                        // Left false if the read throws, so a later call retries the load.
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

        /// <summary>
        /// Initialises the current store instance.
        /// Reads in the current state stored in the file system.
        /// </summary>
        private async Task Initialise()
        {
            var state = await ReadStateFromStorage();
            // A null read keeps the current in-memory value instead of overwriting it.
            if (state != null)
            {
                lock (_lock)
                {
                    _state = state;
                }
            }
        }

        /// <summary>
        /// Gets the state of the object.
        /// </summary>
        public TState CurrentState
        {
            get
            {
                lock (_lock)
                {
                    return _state;
                }
            }
        }

        /// <summary>
        /// Sets a new state of the object.
        /// </summary>
        public void SetState(TState newState)
        {
            lock (_lock)
            {
                // Passing null saves null under the key rather than deleting it.
                _state = newState;
                SaveStateToStorage();
            }
        }

        /// <summary>
        /// Clears the object's state from the file system.
        /// </summary>
        public void ClearState()
        {
            // Only the stored copy is removed; CurrentState keeps returning the in-memory value
            // until SetState replaces it.
            ClearStateFromStorage();
        }

        /// <summary>
        /// Reads the current state (a value of the specified type) from the file system.
        /// Returns null if current state is null.
        /// </summary>
        private async Task<TState> ReadStateFromStorage()
        {
            return await LocalStorage.GetSingleValueByKeyAsync<TState>(StorageKey);
        }

        /// <summary>
        /// Saves the current state to the file system.
        /// </summary>
        private void SaveStateToStorage()
        {
            // Called only while holding _lock, so the saved value matches the one just assigned.
            LocalStorage.SaveByKey(StorageKey, _state);
        }

        /// <summary>
        /// Deletes the current state from the file system.
        /// </summary>
        private void ClearStateFromStorage()
        {
            LocalStorage.DeleteForKey(StorageKey);
        }
    }
}
