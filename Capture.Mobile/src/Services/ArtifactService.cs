/*
 * Fetches one artifact summary from the API on a DefaultHttpClient that is created and disposed
 * for the call, and returns null when the request fails with InvalidOperationException.
 */
using Capture.Mobile.Shared.ReadModels;
using WELVOTO.Mobile.Core.Extensions;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Capture.Mobile.Services
{
    public class ArtifactService : IArtifactService
    {
        public ArtifactService()
        { }

        public async Task<ArtifactSummary> GetArtifact(Guid artifactId)
        {
            ArtifactSummary artifact = null;

            using (var client = new DefaultHttpClient())
            {
                try
                {

                    string url = TypedAppConfig.Current.BaseApiUrl + "artifact/{0}";
                    // HttpClientExtensions.LongTimeout goes in as the timeout argument ahead of
                    // the id that fills {0}, and any exception other than
                    // InvalidOperationException still reaches the caller.
                    artifact = await client.GetAsync<ArtifactSummary>(url, HttpMethod.Get, HttpClientExtensions.LongTimeout, artifactId.ToString());
                }
                catch (InvalidOperationException)
                {
                }
            }

            return artifact;
        }

    }
}
