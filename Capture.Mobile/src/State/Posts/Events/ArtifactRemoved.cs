/*
 * Event naming, by ArtifactId, an artifact to remove, with the given id set as the event Id.
 */
using System;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Posts.Events
{
    public class ArtifactRemoved : Event
    {
        public readonly Guid ArtifactId;

        public ArtifactRemoved(Guid id, Guid artifactId)
        {
            Id = id;
            ArtifactId = artifactId;
        }
    }
}
