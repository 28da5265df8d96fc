/*
 * Its one constant is a readable sentence, not a dotted key.
 */
namespace Capture.Mobile.Shared.Validation
{
    public class LoginError
    {
        #region Login model validation
        public const string InvalidCredentials = "The user name or password is incorrect";
        #endregion
    }
}
