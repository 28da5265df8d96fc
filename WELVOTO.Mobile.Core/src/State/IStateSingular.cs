/*
 * Holds one state object that can be replaced wholesale or cleared.
 */
namespace WELVOTO.Mobile.Core.State
{
    public interface IStateSingular<TState> where TState : class
    {
        TState CurrentState { get; }
        void SetState(TState newState);
        void ClearState();
    }
}
