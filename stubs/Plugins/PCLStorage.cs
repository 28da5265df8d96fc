// Stand-in for PCLStorage (not served here): the local file system, over System.IO.
using System.IO;
using System.Threading.Tasks;

namespace PCLStorage
{
    public interface IFile
    {
        Task DeleteAsync();
    }

    public interface IFileSystem
    {
        Task<IFile> GetFileFromPathAsync(string path);
    }

    public static class FileSystem
    {
        public static IFileSystem Current { get; } = new LocalFileSystem();

        class LocalFileSystem : IFileSystem
        {
            public Task<IFile> GetFileFromPathAsync(string path) => Task.FromResult<IFile>(File.Exists(path) ? new LocalFile(path) : null);
        }

        class LocalFile : IFile
        {
            readonly string _path;

            public LocalFile(string path)
            {
                _path = path;
            }

            public Task DeleteAsync()
            {
                // A file already gone raises nothing here; PCLStorage throws FileNotFoundException
                // then.
                File.Delete(_path);
                return Task.FromResult(true);
            }
        }
    }
}
