/*
 * Wraps one string, the artifact download path, for migration checks.
 */
using Capture.Mobile.Shared.Constants;

namespace Capture.Mobile.Shared.MigrationModels
{
    public class MigrationCheck
    {
        public string ArtifactDownloadPath { get; set; }
    }
}
