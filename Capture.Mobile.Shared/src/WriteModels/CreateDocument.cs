/*
 * Carries the fields for creating a document. The Guid properties default to Guid.Empty until they
 * are set.
 */
using System;

using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Shared.WriteModels
{
    public class CreateDocument
    {
        public Guid DocumentId { get; set; }

        public Guid OrganisationId { get; set; }

        public Guid ArtifactId { get; set; }

        public string Title { get; set; }

        public DocumentVisibility Visibility { get; set; }
    }
}
