using System.Collections.Generic;
using System.Threading.Tasks;
using WELVOTO.Mobile.Models.Transport;

namespace WELVOTO.Mobile.Core.Sync
{
    /// <summary>
    /// Applies the changes that the server sends, pulled or pushed, to the device's stores.
    /// </summary>
    public interface ISyncService
    {
        /// <summary>
        /// Returns the change id of the applied message, or null when it was not applied.
        /// </summary>
        Task<string> UpdateFromMessage(Message msg, bool delete = false);

        Task UpdateLastChange(string changeId);

        Task BatchUpdateFromMessages(List<Message> msgs);
    }
}
