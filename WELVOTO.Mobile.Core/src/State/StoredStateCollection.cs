using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WELVOTO.Mobile.Core.Sync;
using WELVOTO.Mobile.Models.Transport;

namespace WELVOTO.Mobile.Core.State
{
    /// <summary>
    /// Represents an item collection that stores data in the file system.
    /// </summary>
    public abstract class StoredStateCollection<TState> : IStateCollection<TState>
        where TState : class, IStatefulItem
    {
        /// <summary>
        /// Static fields are per closed generic type, so all stores sharing the same TState share
        /// this semaphore and initialise one at a time.
        /// </summary>
        private static readonly SemaphoreSlim _initialiseSemaphore = new SemaphoreSlim(1, 1);

        private bool _isInitialised;

        protected abstract string StorageKey { get; }

        private readonly object _lock = new object();
        private readonly List<TState> _state = new List<TState>();

        protected StoredStateCollection() { }

        /// <summary>
        /// Gets the initialised instance of a store using an asynchronous task.
        /// </summary>
        /// <typeparam name="TStore">The type of store to retrieve.</typeparam>
        /// <param name="instance">The instance of the store to initialise.</param>
        /// <returns>The initialised store.</returns>
        protected static async Task<TStore> GetInitialisedInstance<TStore>(TStore instance)
            where TStore : StoredStateCollection<TState>
        {
            // Once loaded, callers skip the semaphore entirely.
            if (!instance._isInitialised)
            {
                await _initialiseSemaphore.WaitAsync();

                try
                {
                    // Checked again because another caller may have finished initialising this
                    // instance while this one waited.
                    if (!instance._isInitialised)
                    {
                        await instance.Initialise();
                        // Set only after a successful read; if Initialise throws, the flag stays
                        // false and the next call retries.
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
            // A null read means nothing is stored, so items already in memory are kept; otherwise
            // stored items replace them.
            if (state != null)
            {
                lock (_lock)
                {
                    _state.Clear();
                    // Null entries are dropped because other members read i.Id without a null
                    // check.
                    _state.AddRange(state.Where(i => i != null));
                }
            }
        }

        /// <summary>
        /// Gets the state of the object.
        /// </summary>
        public IReadOnlyCollection<TState> CurrentState
        {
            get
            {
                lock (_lock)
                {
                    // Returns a snapshot, so callers neither see later changes nor can modify the
                    // store through it.
                    return _state.ToImmutableList();
                }
            }
        }

        /// <summary>
        /// Sets the whole state of the collection at once.
        /// </summary>
        /// <param name="items">Items to be added to the store.</param>
        public void SetState(IEnumerable<TState> items)
        {
            // A null argument leaves the state untouched; it does not clear the store.
            if (items != null)
            {
                lock (_lock)
                {
                    _state.Clear();
                    _state.AddRange(items.Where(i => i != null));
                    SaveStateToStorage();
                }
            }
        }

        /// <summary>
        /// Clears the collection of any data.
        /// </summary>
        public void ClearState()
        {
            lock (_lock)
            {
                _state.Clear();
                // An empty list is saved rather than the key being deleted.
                SaveStateToStorage();
            }
        }

        /// <summary>
        /// Returns a value specifying whether there are items in the store.
        /// </summary>
        public bool Any()
        {
            lock (_lock)
            {
                return _state.Any();
            }
        }

        /// <summary>
        /// Returns a value specifying whether there are items in the store that match the specified predicate.
        /// </summary>
        public bool Any(Predicate<TState> predicate)
        {
            lock (_lock)
            {
                // Predicates run while the lock is held, so a slow predicate blocks every other
                // store call.
                return _state.Any(i => predicate.Invoke(i));
            }
        }

        /// <summary>
        /// Returns the current number of items in the store.
        /// </summary>
        public int Count()
        {
            lock (_lock)
            {
                return _state.Count;
            }
        }

        /// <summary>
        /// Returns the number of items in the store that match the specified predicate.
        /// </summary>
        public int Count(Predicate<TState> predicate)
        {
            lock (_lock)
            {
                return _state.Count(i => predicate.Invoke(i));
            }
        }

        /// <summary>
        /// Gets the first item in the store by its identifier.
        /// </summary>
        public TState GetItem(Guid itemId)
        {
            return GetItem(i => i.Id == itemId);
        }

        /// <summary>
        /// Gets the first item in the store that matches the specified predicate.
        /// </summary>
        public TState GetItem(Predicate<TState> predicate)
        {
            lock (_lock)
            {
                return _state.FirstOrDefault(i => i != null && predicate.Invoke(i));
            }
        }

        /// <summary>
        /// Gets a list of identifiers of items in the store.
        /// </summary>
        public List<Guid> GetItemIds()
        {
            lock (_lock)
            {
                // Identifiers come in stored order and can repeat if SetState was given items with
                // the same Id.
                return _state.Select(i => i.Id).ToList();
            }
        }

        /// <summary>
        /// Gets a list of items that match the specified predicate from the store.
        /// </summary>
        public List<TState> GetItems(Predicate<TState> predicate)
        {
            lock (_lock)
            {
                return _state.Where(i => predicate.Invoke(i)).ToList();
            }
        }

        /// <summary>
        /// Adds a new item to the store, or replaces the item with the same identifier.
        /// </summary>
        /// <param name="item">The item to add to the store.</param>
        public void AddOrReplaceItem(TState item)
        {
            if (item != null)
            {
                lock (_lock)
                {
                    // Identity is by Id only: a match is replaced in place, keeping its position;
                    // otherwise the item is appended. Example: [A, B, C] with a new B gives [A,
                    // B', C].
                    int index = _state.FindIndex(i => i.Id == item.Id);
                    if (index == -1)
                    {
                        _state.Add(item);
                    }
                    else
                    {
                        _state[index] = item;
                    }
                    SaveStateToStorage();
                }
            }
        }

        /// <summary>
        /// Removes an item from the store.
        /// </summary>
        /// <param name="item">The item to remove from the store.</param>
        public void RemoveItem(TState item)
        {
            if (item != null)
            {
                lock (_lock)
                {
                    // Removes by Id, not reference, and only the first match; storage is written
                    // only when something was removed.
                    var index = _state.FindIndex(i => i.Id == item.Id);
                    if (index != -1)
                    {
                        _state.RemoveAt(index);
                        SaveStateToStorage();
                    }
                }
            }
        }

        /// <summary>
        /// Reads the current state (a list of objects of the specified type) from the file system.
        /// Returns null if current state is null.
        /// </summary>
        private async Task<List<TState>> ReadStateFromStorage()
        {
            return await LocalStorage.GetSingleValueByKeyAsync<List<TState>>(StorageKey);
        }

        /// <summary>
        /// Saves the current state to the file system.
        /// </summary>
        private void SaveStateToStorage()
        {
            // Writes the whole list under one key on every change; every caller holds _lock so the
            // list is not modified mid-save.
            LocalStorage.SaveByKey(StorageKey, _state);
        }
    }
}
