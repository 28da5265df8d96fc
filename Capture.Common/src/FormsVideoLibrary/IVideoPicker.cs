/*
 * Declares one async method yielding a string, for picking a video file.
 */
using System.Threading.Tasks;

namespace Capture.Common.FormsVideoLibrary
{
    public interface IVideoPicker
    {
        Task<string> GetVideoFileAsync();
    }
}
