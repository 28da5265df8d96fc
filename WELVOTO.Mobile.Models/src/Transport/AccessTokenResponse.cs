/*
 * Holds the fields of an access token reply: the token, refresh token and type, the user id and
 * name, the issue and expiry times, and ExpiresIn as a number.
 */
using System;

namespace WELVOTO.Mobile.Models.Transport
{
    public class AccessTokenResponse
    {
        public AccessTokenResponse()
        {
        }

        public string AccessToken { get; set; }


        public DateTime? Expires { get; set; }

        public long ExpiresIn { get; set; }

        public string UserId { get; set; }

        public DateTime? Issued { get; set; }


        public string RefreshToken { get; set; }


        public string TokenType { get; set; }

        public string UserName { get; set; }
    }
}
