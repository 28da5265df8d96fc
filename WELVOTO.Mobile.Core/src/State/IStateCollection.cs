/*
 * Contract for a collection of stateful items addressed by Guid. It replaces or clears the whole
 * set, queries it by count, predicate or id, and adds, replaces or removes single items, with
 * CurrentState exposed read-only.
 */
using System;
using System.Collections.Generic;
using WELVOTO.Mobile.Models.Transport;

namespace WELVOTO.Mobile.Core.State
{
    public interface IStateCollection<TState> where TState : class, IStatefulItem
    {
        IReadOnlyCollection<TState> CurrentState { get; }
        void SetState(IEnumerable<TState> items);
        void ClearState();
        bool Any();
        bool Any(Predicate<TState> predicate);
        int Count();
        int Count(Predicate<TState> predicate);
        TState GetItem(Guid itemId);
        TState GetItem(Predicate<TState> predicate);
        List<Guid> GetItemIds();
        List<TState> GetItems(Predicate<TState> predicate);
        void AddOrReplaceItem(TState item);
        void RemoveItem(TState item);
    }
}
