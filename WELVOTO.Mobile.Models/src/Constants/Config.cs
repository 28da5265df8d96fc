/*
 * Holds two string key constants, each equal to its own name.
 */
namespace WELVOTO.Mobile.Models.Constants
{
    public  static class Config
    {
        public const string BaseApiUrl = "BaseApiUrl";
        public const string SyncUrl = "SyncUrl";
    }
}
