using System;
using System.Net.Http;
using Akavache.Sqlite3;
using Newtonsoft.Json;

namespace WELVOTO.Mobile.Core
{
    [Preserve]
    public static class LinkerPreserve {
        /// <summary>
        /// Referencing the type through typeof keeps the linker from stripping the SQLite blob
        /// cache. This constructor runs only if something touches the type, and then it throws.
        /// </summary>
        static LinkerPreserve() {
            throw new Exception(typeof(SQLitePersistentBlobCache).FullName);
        }
    }

    /// <summary>
    /// A class to help Xamarin Link skip types/methods
    /// </summary>
    public class PreserveAttribute : Attribute
    {
        public PreserveAttribute()
            : base()
        {
        }
    }
}
