using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using WELVOTO.Mobile.Core.Enums;
using Xamarin.Forms;

namespace WELVOTO.Mobile.Core.DependencyServices
{
    /// <summary>
    /// The device's file and image helper, registered by the platform with DependencyService.
    /// Photos and videos are kept in folders per post under the images base directory.
    /// </summary>
    public interface IImageHelper
    {
        bool CheckFileExists(string path);

        Stream GetFileStream(string path);

        Task DeleteFile(string path);

        Task SaveImage(byte[] data, string path);

        /// <summary>
        /// Copies the picked or captured file at sourcePath to destinationPath.
        /// </summary>
        Task SaveImage(string sourcePath, string destinationPath);

        /// <summary>
        /// Returns Size.Zero when the file is missing or is not an image.
        /// </summary>
        Size GetImageSize(string path, bool applyOrientation);

        /// <summary>
        /// Writes a still of the video beside it and returns its path.
        /// </summary>
        string GetVideoThumbnail(string videoPath, ImageSize size = ImageSize.Normal);

        Task<string> GetVideoThumbnailAsync(string videoPath, ImageSize size = ImageSize.Normal);

        string GetImagesBaseDirectory();

        string GetDownloadFilesDirectory();

        string LocalPhotosDir();

        string LocalVideosDir();

        List<string> ListLocalPhotos();

        List<string> ListLocalVideos();

        string[] GetAllSubDirectories(string directory);

        List<string> GetFiles(string directory);
    }
}
