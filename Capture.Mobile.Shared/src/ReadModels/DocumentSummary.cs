/*
 * Data for one document: organisation id, attached artifact, title, description, visibility,
 * creation time and a deleted flag. Marked IStatefulItem.
 */
namespace Capture.Mobile.Shared.ReadModels
{
    using System;
    using Capture.Mobile.Shared.Enums;
    using WELVOTO.Mobile.Models.Transport;
    public class DocumentSummary : IStatefulItem
    {
        public Guid Id { get; set; }
        public Guid OrganisationId { get; set; }
        public ArtifactSummary Artifact { get; set; }
        public DateTime DateCreated { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public DocumentVisibility Visibility { get; set; }
        public bool IsDeleted { get; set; }
    }
}
