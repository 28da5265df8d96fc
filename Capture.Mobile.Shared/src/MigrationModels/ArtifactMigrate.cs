/*
 * Carries artifact data for migration in two shapes: ArtifactMigrate points at a source file path
 * tied to an actor, and PostArtifactMigrate ties a file to a post with its size and its stored key
 * and URL.
 */
using System;
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Shared.MigrationModels
{
    public class ArtifactMigrate
    {
        public Guid ArtifactId { get; set; }
        public Guid OrganisationId { get; set; }
        public Guid ActorId { get; set; }
        public ActorType ActorType { get; set; }
        public FileType FileType { get; set; }
        public string SourceFilePath { get; set; }
    }

    public class PostArtifactMigrate
    {
        public Guid ArtifactId { get; set; }
        public Guid OrganisationId { get; set; }
        public Guid PostId { get; set; }
        public FileType FileType { get; set; }
        public long FileSize { get; set; }
        public string S3FileKey { get; set; }
        public string S3FileUrl { get; set; }
    }
}
