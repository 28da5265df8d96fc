/*
 * Gathers HTTP header names as string constants, so code that sends device, user, app, token,
 * role, portal or login-method headers shares one spelling.
 */
namespace WELVOTO.Mobile.Models.Constants
{
    public class HttpHeaders
    {
        public const string DeviceId = "device-Id";
        public const string UserId = "user-Id";
        public const string AppId = "app-id";
        public const string AuthToken = "auth-token";
        public const string Authorization = "Authorization";
        public const string Roles = "Roles";
        public const string PortalUrl = "PortalUrl";
        public const string LoginMethod = "LoginMethod";
    }
}
