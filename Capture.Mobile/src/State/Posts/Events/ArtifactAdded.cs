/*
 * Event carrying an artifact summary to add, with the given id set as the event Id.
 */
using System;
using Capture.Mobile.Shared.ReadModels;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Posts.Events
{
    public class ArtifactAdded : Event
    {
        public readonly ArtifactSummary Artifact;

        public ArtifactAdded(Guid id, ArtifactSummary artifact)
        {
            Id = id;
            Artifact = artifact;
        }
    }
}
