/*
 * Prepares a generated API client before a call. It checks the service token state and, when
 * needed, sets the bearer authorization header from the active token.
 */
using System.Linq;
using FieldServiceApp.Helpers.Swagger.Client;
using FieldServiceApp.Models;
using FieldServiceApp.Models.Enum;

namespace FieldServiceApp.Helpers.LanneviaConnector
{
    public static class LanneviaApiHeaders
    {
        private static ServiceTokenStatus CheckTokenResponse()
        {
            return LanneviaServiceApi.Instance.CheckTokenResponse();
        }

        public static IApiAccessor CheckApiHeader(IApiAccessor api)
        {
            var serviceTokenResponse = CheckTokenResponse();

            switch (serviceTokenResponse)
            {
                // For a new token the method returns null instead of the client, so callers must
                // check for null.
                case ServiceTokenStatus.NewToken:
                    return null;
            }

            // The header is added only when the client has no default headers yet or when the
            // token has just been renewed. Otherwise the existing headers are kept as they are.
            if (!api.Configuration.DefaultHeader.Any() ||
                serviceTokenResponse == ServiceTokenStatus.Renewed)
            {
                api.Configuration.AddDefaultHeader(LanneviaServiceApi.AuthorizationHeader,
                    "Bearer " + StaticData.ActiveToken.AccessToken);
            }

            return api;
        }
    }
}
