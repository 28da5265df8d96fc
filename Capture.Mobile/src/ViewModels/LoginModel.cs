/*
 * Username, password and remember-me choice captured as plain, unvalidated values.
 */
namespace Capture.Mobile.ViewModels
{
    public class LoginModel
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public bool RememberMe { get; set; }
    }
}
