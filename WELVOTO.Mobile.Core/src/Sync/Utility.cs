/*
 * Builds cache keys of the form type:id, e.g. MakeKey<Message>("7") gives "Message:7", so objects
 * of different types with the same id get distinct keys.
 */
using System.Linq;
using System.Text;

namespace WELVOTO.Mobile.Core.Sync
{
    public static class Utility
    {
        public static string MakeKey<T>(string id)
        {
            return MakeKey(typeof(T).Name, id);
        }

        public static string MakeKey(string type, string id)
        {
            var key = new StringBuilder();
            key.Append(type).Append(":").Append(id);
            return key.ToString();
        }
    }
}
