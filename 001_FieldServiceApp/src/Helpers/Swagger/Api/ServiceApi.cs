using System.Collections.Generic;
using System.Net.Http;
using FieldServiceApp.Helpers.Swagger.Model;

namespace FieldServiceApp.Helpers.Swagger.Api
{
    /// <summary>
    /// The service operations of the Lannevia API: token, logout and service information.
    /// </summary>
    public class ServiceApi : ApiBase
    {
        /// <summary>
        /// Requests a token: grant_type "password" (username, password) or "refresh_token" (refreshToken).
        /// </summary>
        public TokenResponse ServiceToken(string grantType, string clientId, string username, string password, string refreshToken, string authMode)
        {
            // The form is sent form-url-encoded, not as JSON, because the body is already
            // HttpContent.
            var form = new Dictionary<string, string> { ["grant_type"] = grantType, ["client_id"] = clientId, ["auth_mode"] = authMode };
            // Only "password" sends the credentials; every other grant type sends refresh_token
            // instead.
            if (grantType == "password")
            {
                form["username"] = username;
                form["password"] = password;
            }
            else
            {
                form["refresh_token"] = refreshToken;
            }

            return Post<TokenResponse>(nameof(ServiceToken), "/token", new FormUrlEncodedContent(form));
        }

        /// <summary>
        /// Logout uses DELETE and has no typed result.
        /// </summary>
        public object ServiceLogoutUserV1() =>
            Delete<object>(nameof(ServiceLogoutUserV1), "/api/V1/logout");

        public ServiceInfoResponse ServiceGetServiceInfoV1() =>
            Get<ServiceInfoResponse>(nameof(ServiceGetServiceInfoV1), "/api/V1/serviceinfo");
    }
}
