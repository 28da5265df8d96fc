/*
 * Pairs a token string with a role string; nothing here parses either one.
 */
namespace Capture.Mobile.ViewModels
{
    public class LoginToken
    {
        public string Token { get; set; }
        public string Role { get; set; }
    }
}
