// Stand-in for Xamarin.Plugin.FilePicker (not served here): the phone's file picker. The files on offer are those
// in the folder named by CAPTURE_PICK_DIR, and the one picked is the first by name; with none there the user is
// taken to have cancelled, and the pick gives null.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Plugin.FilePicker.Abstractions;

namespace Plugin.FilePicker.Abstractions
{
    public class FileData
    {
        public byte[] DataArray { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
    }

    public interface IFilePicker
    {
        Task<FileData> PickFile();
    }
}

namespace Plugin.FilePicker
{
    public static class CrossFilePicker
    {
        public static IFilePicker Current { get; } = new FolderFilePicker();

        class FolderFilePicker : IFilePicker
        {
            public Task<FileData> PickFile()
            {
                var folder = Environment.GetEnvironmentVariable("CAPTURE_PICK_DIR");
                var path = string.IsNullOrEmpty(folder) || !Directory.Exists(folder)
                    ? null
                    : Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
                if (path == null)
                {
                    return Task.FromResult<FileData>(null);
                }
                return Task.FromResult(new FileData { DataArray = File.ReadAllBytes(path), FileName = Path.GetFileName(path), FilePath = path });
            }
        }
    }
}
