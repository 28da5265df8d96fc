// Stand-in for Plugin.MediaManager (not served here): the app plays its videos in its own view and only asks this
// player to stop, so there is never anything playing here to stop.
using System.Threading.Tasks;
using Plugin.MediaManager.Abstractions;

namespace Plugin.MediaManager.Abstractions.Enums
{
    public enum MediaFileType { Video }
}

namespace Plugin.MediaManager.Abstractions
{
    public interface IMediaManager
    {
        Task Stop();
    }
}

namespace Plugin.MediaManager
{
    public static class CrossMediaManager
    {
        public static IMediaManager Current { get; } = new IdleMediaManager();

        class IdleMediaManager : IMediaManager
        {
            public Task Stop() => Task.FromResult(true);
        }
    }
}
