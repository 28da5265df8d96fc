/*
 * Holds shared compile-time constants: format strings for building artifact and image paths, two
 * layout sizes, and the string keys grouped under the storage heading.
 */
namespace Capture.Mobile.Common
{
    public static class Constants
    {
        /// <summary>
        /// Filled with string.Format; for example "root" and "42" give "root/obs/42/artifacts/",
        /// ending with a slash so a file name can follow.
        /// </summary>
        public const string ObsDirectoryFormat = "{0}/obs/{1}/artifacts/";
        /// <summary>
        /// For example "dir" and "x" give "dir/orig/x.jpg"; the .jpg extension is fixed.
        /// </summary>
        public const string ObsOrigImageFileFormat = "{0}/orig/{1}.jpg";
        public const double ShortImageGalleryHeight = 250;
        public const double Padding = 10;

        // Storage
        public const string AuthTokenV2 = "AuthToken";
        public const string LoginMethod = "LoginMethod";
        public const string PIN = "PIN";
        public const string LoggedInUser = "LoggedInUser";
        public const string UserPins = "UserPins";
        public const string UserInfo = "UserInfo";
        public const string Targets = "Targets";
        public const string AttainmentLevels = "AttainmentLevels";
        public const string Members = "Members";
        public const string Groups = "Groups";
        public const string EmployeesByGroup = "EmployeesByGroup";
        public const string MembersByGroup = "MembersByGroup";
        public const string OrgInfo = "OrgInfo";
        public const string Config = "Config";
        public const string OrgStatus = "OrgStatus";
        public const string LastVersionCheckDateTime = "LastVersionCheckDateTime";
        public const string IsTransactionFeesInclusive = "IsTransactionFeesInclusive";
        public const string PhotoBookDetails = "PhotoBookDetails";
    }
}
