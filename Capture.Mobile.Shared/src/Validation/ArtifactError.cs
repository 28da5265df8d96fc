/*
 * Defines the error codes for artifacts as string constants. Each value is a dotted key made of
 * "Artifact." and the field's own name. Because these are const, their values are compiled into
 * any code that references them, so changing a value means rebuilding every assembly that uses it.
 */
namespace Capture.Mobile.Shared.Validation
{
    public class ArtifactError
    {
        #region Artifact model validation
        public const string AlreadyCreated = "Artifact.AlreadyCreated";
        public const string NotCreated = "Artifact.NotCreated";
        public const string NotFound = "Artifact.NotFound";
        /// <summary>
        /// Each of the five Unsupported keys below covers one kind of media, so callers can report
        /// which kind was refused.
        /// </summary>
        public const string UnsupportedMediaType = "Artifact.UnsupportedMediaType";
        public const string UnsupportedImageType = "Artifact.UnsupportedImageType";
        public const string UnsupportedVideoType = "Artifact.UnsupportedVideoType";
        public const string UnsupportedAudioType = "Artifact.UnsupportedAudioType";
        public const string UnsupportedDocumentType = "Artifact.UnsupportedDocumentType";
        public const string UploadError = "Artifact.UploadError";
        public const string ResizeError = "Artifact.ResizeError";
        public const string FileNotExists = "Artifact.FileNotExists";
        public const string FileCopyError = "Artifact.FileCopyError";
        public const string FileEmpty = "Artifact.FileEmpty";
        #endregion
    }
}
