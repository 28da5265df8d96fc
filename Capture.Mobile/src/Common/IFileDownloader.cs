/*
 * Declares an asynchronous contract for downloading a file from a URL.
 */
using System.Threading.Tasks;

namespace Capture.Mobile.Common
{
    public interface IFileDownloader
    {
        Task DownloadFile(string url);
    }
}
