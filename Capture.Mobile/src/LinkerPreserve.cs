/*
 * Names the Akavache SQLite blob cache type in a static constructor, keeping a reference to it.
 */
using Akavache.Sqlite3;

namespace Capture.Mobile
{
    [Preserve]
    public static class LinkerPreserve
    {
        static LinkerPreserve()
        {
            throw new System.Exception(typeof(SQLitePersistentBlobCache).FullName);
        }
    }
    public class PreserveAttribute : System.Attribute
    {

    }
}
