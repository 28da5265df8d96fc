// Stand-in for the Android head's file and image helper (ImageHelperImpl, registered by
// MainActivity): the app's photos, videos and downloads as files under CAPTURE_DATA_DIR, image
// sizes read with SkiaSharp, and a video's thumbnail as a still image (no video decoder here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using SkiaSharp;
using WELVOTO.Mobile.Core.DependencyServices;
using WELVOTO.Mobile.Core.Enums;
using Xamarin.Forms;

namespace Capture.Host
{
    public sealed class ImageHelper : IImageHelper
    {
        static string Folder(string name) => Directory.CreateDirectory(Path.Combine(Environment.GetEnvironmentVariable("CAPTURE_DATA_DIR"), name)).FullName;

        public string GetImagesBaseDirectory() => Folder("images");

        public string GetDownloadFilesDirectory() => Folder("Download");

        public string LocalPhotosDir() => Folder("photos");

        public string LocalVideosDir() => Folder("videos");

        public bool CheckFileExists(string path) => File.Exists(path);

        public Stream GetFileStream(string path) => File.OpenRead(path);

        public Task DeleteFile(string path)
        {
            File.Delete(path);
            return Task.CompletedTask;
        }

        public Task SaveImage(byte[] data, string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);
            return Task.CompletedTask;
        }

        // The copy is made before this returns: callers delete the source straight after.
        public Task SaveImage(string sourcePath, string destinationPath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(destinationPath));
            File.Copy(sourcePath, destinationPath, true);
            return Task.CompletedTask;
        }

        public Size GetImageSize(string path, bool applyOrientation)
        {
            using (var codec = File.Exists(path) ? SKCodec.Create(path) : null)
            {
                if (codec == null)
                {
                    return Size.Zero;
                }
                var turned = applyOrientation && (int)codec.EncodedOrigin >= (int)SKEncodedOrigin.LeftTop;
                return turned ? new Size(codec.Info.Height, codec.Info.Width) : new Size(codec.Info.Width, codec.Info.Height);
            }
        }

        // A still frame (dark, with a play mark) of the size asked for, as a JPEG beside a local
        // video, or under thumbnails/ for a video at an address.
        public string GetVideoThumbnail(string videoPath, ImageSize size = ImageSize.Normal)
        {
            var width = size == ImageSize.Small ? 128 : size == ImageSize.Medium ? 256 : 512;
            var height = width * 3 / 4;
            var path = Uri.TryCreate(videoPath, UriKind.Absolute, out var uri) && !uri.IsFile
                ? Path.Combine(Folder("thumbnails"), Hash(videoPath) + "-" + size + ".jpg")
                : Path.ChangeExtension(videoPath, ".jpg");
            using (var surface = SKSurface.Create(new SKImageInfo(width, height)))
            using (var paint = new SKPaint { Color = SKColors.LightGray, IsAntialias = true })
            using (var play = new SKPath())
            {
                surface.Canvas.Clear(SKColors.DimGray);
                play.MoveTo(width * 0.42f, height * 0.35f);
                play.LineTo(width * 0.62f, height * 0.5f);
                play.LineTo(width * 0.42f, height * 0.65f);
                play.Close();
                surface.Canvas.DrawPath(play, paint);
                using (var image = surface.Snapshot())
                using (var data = image.Encode(SKEncodedImageFormat.Jpeg, 80))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllBytes(path, data.ToArray());
                }
            }
            return path;
        }

        public Task<string> GetVideoThumbnailAsync(string videoPath, ImageSize size = ImageSize.Normal) => Task.FromResult(GetVideoThumbnail(videoPath, size));

        public List<string> ListLocalPhotos() => Directory.GetFiles(LocalPhotosDir(), "*", SearchOption.AllDirectories).ToList();

        public List<string> ListLocalVideos() => Directory.GetFiles(LocalVideosDir(), "*", SearchOption.AllDirectories).ToList();

        public string[] GetAllSubDirectories(string directory) => Directory.Exists(directory) ? Directory.GetDirectories(directory) : new string[0];

        public List<string> GetFiles(string directory) => Directory.Exists(directory) ? Directory.GetFiles(directory).ToList() : new List<string>();

        static string Hash(string text)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
            }
        }
    }
}
