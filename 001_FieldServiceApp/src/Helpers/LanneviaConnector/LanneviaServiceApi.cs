using System;
using System.Globalization;
using FieldServiceApp.Helpers.Swagger.Api;
using FieldServiceApp.Helpers.Swagger.Client;
using FieldServiceApp.Helpers.Swagger.Model;
using FieldServiceApp.Models;
using FieldServiceApp.Models.Enum;

namespace FieldServiceApp.Helpers.LanneviaConnector
{
    /// <summary>
    /// The Lannevia service: the token of the session, logout and service information.
    /// </summary>
    public class LanneviaServiceApi : LanneviaApi<ServiceApi>
    {
        #region Fields
        internal const string AuthorizationHeader = "Authorization";
        /// <summary>
        /// Static, so all callers share one lock. Without it, two threads that both find the token
        /// expired would each request a new one.
        /// </summary>
        private static readonly object TokenLock = new object();
        #endregion

        public static LanneviaServiceApi Instance { get; } = new LanneviaServiceApi();

        private LanneviaServiceApi()
        {
        }

        #region Token
        /// <summary>
        /// Makes sure <see cref="StaticData.ActiveToken"/> holds a usable token: an expired token is renewed with its
        /// refresh token, a missing (or empty) one is requested with the stored user name and password.
        /// </summary>
        /// <returns>Valid, Renewed (a new token was stored), or NewToken when no token could be had.</returns>
        public ServiceTokenStatus CheckTokenResponse()
        {
            lock (TokenLock)
            {
                var token = StaticData.ActiveToken;
                // A token whose Expires does not parse counts as not expired, so then only an
                // empty access token leads to a new one.
                if (!string.IsNullOrEmpty(token?.AccessToken) && !IsExpired(token))
                    return ServiceTokenStatus.Valid;

                Configure();
                TokenResponse newToken = null;
                if (!string.IsNullOrEmpty(token?.RefreshToken))
                    newToken = RequestToken("refresh_token", token.RefreshToken);
                // A failed refresh (null) falls back to a login with the stored user name and
                // password.
                newToken ??= RequestToken("password", null);
                if (newToken == null)
                    return ServiceTokenStatus.NewToken;

                StaticData.ActiveToken = newToken;
                // the header holds the old token
                Api.Configuration.DefaultHeader.Remove(AuthorizationHeader);
                return ServiceTokenStatus.Renewed;
            }
        }

        private static bool IsExpired(TokenResponse token)
        {
            // An Expires value with no offset is taken as UTC. The token is expired when that
            // moment is now or already past.
            return DateTime.TryParse(token.Expires, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var expires) &&
                   expires <= DateTime.UtcNow;
        }

        private TokenResponse RequestToken(string grantType, string refreshToken)
        {
            // Only an ApiException becomes null, so the caller can fall back to the password
            // grant. Any other exception reaches the caller.
            try
            {
                return Api.ServiceToken(grantType, new Connections().GetConnectionConfiguration()?.ClientID, Settings.UserName, Settings.Password,
                    refreshToken, AuthModes.Internal.ToString());
            }
            catch (ApiException)
            {
                return null;
            }
        }
        #endregion

        #region Service
        /// <summary>
        /// Logs the session out: the server revokes the token, and the next call logs in anew.
        /// </summary>
        public void ServiceLogoutUserV1(bool verbose = true)
        {
            // With no token there is nothing to revoke, and the header is left as it is.
            if (string.IsNullOrEmpty(StaticData.ActiveToken?.AccessToken))
                return;
            try
            {
                Configure();
                // The bearer header is set only for the logout call and removed again in finally.
                Api.Configuration.AddDefaultHeader(AuthorizationHeader, "Bearer " + StaticData.ActiveToken.AccessToken);
                Api.ServiceLogoutUserV1();
            }
            catch (ApiException e)
            {
                if (verbose)
                    Display.DisplayMessage("Lannevia error", e.Message, "OK");
            }
            finally
            {
                // The token is cleared even when the logout failed, so the next call has to get a
                // token anew.
                StaticData.ActiveToken = null;
                Api.Configuration.DefaultHeader.Remove(AuthorizationHeader);
            }
        }

        /// <summary>
        /// Returns the service information (API version, culture), or null.
        /// </summary>
        public ServiceInfoResponse ServiceGetServiceInfoV1(bool verbose = true)
        {
            return Call(api => api.ServiceGetServiceInfoV1(), verbose, false);
        }
        #endregion
    }
}
