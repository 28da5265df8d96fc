/*
 * Explicit playback-state codes; zero is UnKnown, so an unset value defaults there.
 */
namespace Capture.Common
{
    public enum MediaPlayerStatus
    {
        UnKnown = 0,
        Playing = 1,
        Paused = 2,
        BufferingStart = 3,
        BufferingEnd = 4,
        Stopped = 5

    }
}
