/*
 * Pairs a file's display name with an optional full path; when no path is passed, the constructor
 * leaves FullPath null.
 */
using Xamarin.Forms;

namespace Capture.Mobile.ViewModels
{
    public class FileItem
    {
        public FileItem(string fileName, string fullFilePath = null)
        {
            this.FileName = fileName;
            this.FullPath = fullFilePath;
        }

        public string FileName { get; set; }
        public string FullPath { get; set; }
    }
}
