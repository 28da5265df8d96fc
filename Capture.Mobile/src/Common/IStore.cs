/*
 * Defines a store over stateful items: dispatching a domain command runs asynchronously, while
 * dispatching an Event returns a read-only collection of state, as does reading current state.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using WELVOTO.Mobile.Core.State;
using WELVOTO.Mobile.Models.Transport;

namespace Capture.Mobile.Common
{
    public interface IStore<TState> : IStore
        where TState : class, IStatefulItem
    {
        Task Dispatch<T>(IDomainCommand<T> action) where T : IStore;
        IReadOnlyCollection<TState> Dispatch<T>(Event ev) where T : IStore;
        IReadOnlyCollection<TState> GetState();
    }
}
