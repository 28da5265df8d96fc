using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using WELVOTO.Mobile.Core.Sync;
using WELVOTO.Mobile.Models.Transport;

namespace WELVOTO.Mobile.Core.State
{
    /// <summary>
    /// Event-sourced store: a command goes to the derived store's Handle method, which returns
    /// the events; each event goes to the store's On method for its type, which changes the state.
    /// Then StateChangedEvent is raised and the observables get the item whose Id is the event's
    /// Id, or null when the store no longer holds it.
    /// </summary>
    public abstract class Store<TState> : StoredStateCollection<TState>, IStore
        where TState : class, IStatefulItem
    {
        protected static readonly Task _completedTask = Task.FromResult(true);

        private readonly Subject<Tuple<TState, Event>> _changes = new Subject<Tuple<TState, Event>>();

        public event EventHandler<Event> StateChangedEvent;

        /// <summary>
        /// The state is stored under the item type's name.
        /// </summary>
        protected override string StorageKey => typeof(TState).Name;

        public IReadOnlyCollection<TState> GetState()
        {
            return CurrentState;
        }

        public abstract Task SynchroniseAll();

        /// <summary>
        /// Runs the command through the matching Handle method, then applies each event it
        /// returns, in order, each one after the previous one's On method has finished.
        /// </summary>
        public async Task Dispatch<T>(IDomainCommand<T> command) where T : IStore
        {
            var result = Invoke("Handle", command);
            var events = result is Task<IEnumerable<Event>> pending ? await pending : result as IEnumerable<Event>;
            foreach (var ev in events ?? Enumerable.Empty<Event>())
            {
                await Apply(ev);
            }
        }

        public IReadOnlyCollection<TState> Dispatch<T>(Event ev) where T : IStore
        {
            return Dispatch(ev);
        }

        /// <summary>
        /// Applies the events and returns the state. An On method that returns a task has made its
        /// changes up to its first wait when this returns; its notifications follow when it ends.
        /// </summary>
        public IReadOnlyCollection<TState> Dispatch(params Event[] events)
        {
            foreach (var ev in events)
            {
                var applied = Apply(ev);
                // A failed synchronous handler reaches the caller.
                if (applied.IsFaulted)
                    ExceptionDispatchInfo.Capture(applied.Exception.InnerException).Throw();
            }
            return CurrentState;
        }

        public void On(DeleteItemFromStoreEvent ev)
        {
            RemoveItem(GetItem(ev.Id));
        }

        public IObservable<TState> Observe()
        {
            return _changes.Select(c => c.Item1);
        }

        public IObservable<T> Observe<T>() where T : class, TState
        {
            return _changes.Select(c => c.Item1 as T);
        }

        public IObservable<TState> ObserveWhere(Func<TState, bool> predicate)
        {
            return Observe().Where(i => i != null && predicate(i));
        }

        public IObservable<Tuple<TState, Event>> ObserveWithEvents()
        {
            return _changes.AsObservable();
        }

        public IObservable<Tuple<TState, Event>> ObserveWhereWithEvents(Func<TState, bool> predicate)
        {
            return _changes.Where(c => c.Item1 != null && predicate(c.Item1));
        }

        protected void AddItem(TState item)
        {
            AddOrReplaceItem(item);
        }

        protected void RemoveItems(Predicate<TState> predicate)
        {
            foreach (var item in GetItems(predicate))
            {
                RemoveItem(item);
            }
        }

        /// <summary>
        /// Replaces the whole state; each item then reaches the observables, with no event.
        /// </summary>
        public new Task SetState(IEnumerable<TState> items)
        {
            base.SetState(items);
            foreach (var item in items ?? Enumerable.Empty<TState>())
            {
                _changes.OnNext(Tuple.Create(item, (Event)null));
            }
            return _completedTask;
        }

        public new Task ClearState()
        {
            base.ClearState();
            return _completedTask;
        }

        /// <summary>
        /// Saves the state as it is now, including changes made to the items in place.
        /// </summary>
        public Task SaveState()
        {
            return LocalStorage.SaveByKeyAsync(StorageKey, CurrentState.ToList());
        }

        private async Task Apply(Event ev)
        {
            if (Invoke("On", ev) is Task handled)
                await handled;

            StateChangedEvent?.Invoke(this, ev);
            _changes.OnNext(Tuple.Create(GetItem(ev.Id), ev));
        }

        /// <summary>
        /// Calls the public method of the derived store with this name whose parameter fits the
        /// argument's type best; there is none for an event the store does not handle.
        /// </summary>
        private object Invoke(string methodName, object argument)
        {
            var method = GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance, null, new[] { argument.GetType() }, null);
            try
            {
                return method?.Invoke(this, new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
