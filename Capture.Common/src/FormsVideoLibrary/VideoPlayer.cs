using System;
using Xamarin.Forms;

namespace Capture.Common.FormsVideoLibrary
{
    public interface IVideoPlayerController
    {
        // The video's playback status
        VideoStatus Status { get; set; }

        // The video's length
        TimeSpan Duration { get; set; }
    }

    /// <summary>
    /// NotReady is 0, so an unset status reads as NotReady.
    /// </summary>
    public enum VideoStatus
    {
        NotReady,
        Playing,
        Paused
    }
}
