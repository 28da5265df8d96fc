/*
 * Declares login operations: token login yields a cookie container for a URI, while PIN login and
 * PIN setting return a user login view model.
 */
using Capture.Mobile.ViewModels;
using System.Net;
using System.Threading.Tasks;

namespace Capture.Mobile.Services
{
    public interface IAccountService
    {
        Task<CookieContainer> LoginWithToken(LoginToken token, string uri);
        Task<UserLoginViewModel> LoginWithPin(string pin, string id);
        Task<UserLoginViewModel> SetPin(string pin, string id);
    }
}
