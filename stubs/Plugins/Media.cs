// Stand-in for Xam.Plugin.Media (not served here): the gallery and the camera of this machine. The gallery is
// the folder named by CAPTURE_PICK_DIR; a pick hands back a copy of a file from it, as the phone's gallery does,
// and the camera "takes" the first picture or video there into <data folder>/Media/<Directory>/<Name>. With no
// such file the user is taken to have cancelled: the call gives null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Medium, Large }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
    }

    public class StoreMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
    }

    public class StoreCameraMediaOptions : StoreMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
    }

    public class StoreVideoOptions : StoreMediaOptions
    {
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    public interface IMedia
    {
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        bool IsPickPhotoSupported { get; }
        bool IsTakeVideoSupported { get; }
        bool IsPickVideoSupported { get; }
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
        Task<List<MediaFile>> PickPhotosAsync(PickMediaOptions options = null);
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> PickVideoAsync();
        Task<MediaFile> TakeVideoAsync(StoreVideoOptions options);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new FolderMedia();

        class FolderMedia : IMedia
        {
            static readonly string[] PhotoTypes = { ".jpg", ".jpeg", ".png", ".gif", ".bmp" };
            static readonly string[] VideoTypes = { ".mp4", ".mov", ".m4v", ".3gp" };

            /// <summary>
            /// Fixed at true here, whatever the machine has; the plugin reports whether the device
            /// has a camera and supports the action.
            /// </summary>
            public bool IsCameraAvailable => true;
            public bool IsTakePhotoSupported => true;
            public bool IsPickPhotoSupported => true;
            public bool IsTakeVideoSupported => true;
            public bool IsPickVideoSupported => true;

            /// <summary>
            /// The options, and with them PhotoSize, are ignored here, so the picked photo is a
            /// plain copy; the plugin resizes a picked photo by PhotoSize.
            /// </summary>
            public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Task.FromResult(Pick(Gallery(PhotoTypes).FirstOrDefault()));

            public Task<List<MediaFile>> PickPhotosAsync(PickMediaOptions options = null)
            {
                var photos = Gallery(PhotoTypes).Select(Pick).ToList();
                return Task.FromResult(photos.Count == 0 ? null : photos);
            }

            /// <summary>
            /// PhotoSize is ignored here as well, so the taken photo is copied at its own size,
            /// where the plugin resizes it.
            /// </summary>
            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult(Take(Gallery(PhotoTypes).FirstOrDefault(), options));

            public Task<MediaFile> PickVideoAsync() => Task.FromResult(Pick(Gallery(VideoTypes).FirstOrDefault()));

            public Task<MediaFile> TakeVideoAsync(StoreVideoOptions options) => Task.FromResult(Take(Gallery(VideoTypes).FirstOrDefault(), options));

            static IEnumerable<string> Gallery(string[] types)
            {
                var folder = Environment.GetEnvironmentVariable("CAPTURE_PICK_DIR");
                if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                {
                    return Enumerable.Empty<string>();
                }
                return Directory.GetFiles(folder)
                    .Where(f => types.Contains(Path.GetExtension(f).ToLowerInvariant()))
                    .OrderBy(f => f, StringComparer.Ordinal);
            }

            static MediaFile Pick(string source) => source == null ? null : Copy(source, Path.Combine(MediaFolder(), "Picked", Path.GetFileName(source)));

            static MediaFile Take(string source, StoreMediaOptions options) =>
                source == null ? null : Copy(source, Path.Combine(MediaFolder(), options?.Directory ?? "", options?.Name ?? Path.GetFileName(source)));

            static MediaFile Copy(string source, string target)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(source, target, true);
                return new MediaFile(target);
            }

            static string MediaFolder()
            {
                var dataDir = Environment.GetEnvironmentVariable("CAPTURE_DATA_DIR");
                if (string.IsNullOrEmpty(dataDir))
                    dataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Capture");
                return Path.Combine(dataDir, "Media");
            }
        }
    }
}
