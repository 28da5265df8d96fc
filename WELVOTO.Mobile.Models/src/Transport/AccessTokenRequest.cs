/*
 * Carries the fields of a token request and turns them into key/value pairs for one of two grant
 * types.
 */
using System.Collections.Generic;

namespace WELVOTO.Mobile.Models.Transport
{
    public class AccessTokenRequest
    {
        public AccessTokenRequest()
        {
        }

        public GrantType grant_type { get; set; }

        public string username { get; set; }

        public string password { get; set; }

        public string client_id { get; set; }

        public string refresh_token { get; set; }

        /// <summary>
        /// The grantType argument, not the grant_type property, picks the branch. Returns null when
        /// that grant's required fields are null or empty, or when grantType matches neither case.
        /// Password needs username and password. RefreshToken needs refresh_token.
        /// </summary>
        public Dictionary<string, string> ToKeys(GrantType grantType)
        {
            Dictionary<string, string> dic = null;
            switch (grantType)
            {
                case GrantType.Password:
                    if (!string.IsNullOrEmpty(this.username) && !string.IsNullOrEmpty(this.password))
                    {
                        dic = new Dictionary<string, string>();
                        dic.Add("username", this.username);
                        dic.Add("password", this.password);
                        dic.Add("grant_type", "password");
                    }

                    break;
                case GrantType.RefreshToken:
                    if (!string.IsNullOrEmpty(this.refresh_token))
                    {
                        dic = new Dictionary<string, string>();
                        dic.Add("refresh_token", this.refresh_token);
                        // client_id is added even when it is null or empty, because only
                        // refresh_token is checked.
                        dic.Add("client_id", this.client_id);
                        dic.Add("grant_type", "refresh_token");
                    }

                    break;
            }

            return dic;
        }
    }

    public enum GrantType
    {
        Password,

        RefreshToken
    }
}
