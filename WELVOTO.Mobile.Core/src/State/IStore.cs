using System.Threading.Tasks;

namespace WELVOTO.Mobile.Core.State
{
    /// <summary>
    /// A store of state that can be filled again from the server.
    /// </summary>
    public interface IStore
    {
        Task SynchroniseAll();
    }
}
