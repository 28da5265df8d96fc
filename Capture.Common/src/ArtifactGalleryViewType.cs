/*
 * Names three contexts for showing an artifact gallery: upload, timeline, post detail.
 */
namespace Capture.Common
{
    public enum ArtifactGalleryViewType
    {
        ArtifactUpload,
        PostTimelineView,
        PostDetailView
    }
}
