/*
 * Holds sync error codes as const strings, each prefixed "Sync.".
 */
namespace Capture.Mobile.Shared.Validation
{
    public class SyncError
    {
        #region Sync error messages
        public const string OrganisationNotValid = "Sync.OrganisationNotValid";
        /// <summary>
        /// The two error keys separate failing to read the last change id from failing to fetch the
        /// changes.
        /// </summary>
        public const string ErrorGettingLastChangeId = "Sync.ErrorGettingLastChangeId";
        public const string ErrorGettingChanges = "Sync.ErrorGettingChanges";
        #endregion
    }
}
