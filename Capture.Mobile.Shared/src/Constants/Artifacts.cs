/*
 * Lists lower-case, dot-prefixed file extensions by media kind; .mp4, .mov and .3gpp appear in
 * both the video and audio lists.
 */
namespace Capture.Mobile.Shared.Constants
{  
    public class Artifacts
    {
        public static string[] ImageFileExtensions = new string[] { ".jpg", ".jpeg", ".png", ".gif" };
        public static string[] VideoFileExtensions = new string[] { ".mov", ".mp4", ".ogv", ".avi", ".3gpp", ".3gp" };
        public static string[] DocumentFileExtensions = new string[] { ".doc", ".pdf", ".docx" };
        public static string[] AudioFileExtensions = new string[] { ".mp3", ".mp4", ".3gpp", ".3ga", ".mov" };
    }
}
