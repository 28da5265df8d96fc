/*
 * Declares asynchronous lookup of one artifact summary by its Guid.
 */
using Capture.Mobile.Shared.ReadModels;
using System;
using System.Threading.Tasks;

namespace Capture.Mobile.Services
{
    public interface IArtifactService
    {
        Task<ArtifactSummary> GetArtifact(Guid artifactId);
    }
}
