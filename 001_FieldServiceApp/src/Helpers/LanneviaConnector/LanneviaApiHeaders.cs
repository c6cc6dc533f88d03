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
            var serviceTokenResponse = LanneviaServiceApi.Instance.CheckTokenResponse();
            return serviceTokenResponse;
        }

        public static IApiAccessor CheckApiHeader(IApiAccessor businessObjectApi)
        {
            var serviceTokenResponse = CheckTokenResponse();

            switch (serviceTokenResponse)
            {
                case ServiceTokenStatus.NewToken:
                    return null;
            }

            if (!businessObjectApi.Configuration.DefaultHeader.Any() ||
                serviceTokenResponse == ServiceTokenStatus.Renewed)
            {
                businessObjectApi.Configuration.AddDefaultHeader("Authorization",
                    "Bearer " + StaticData.ActiveToken.AccessToken);
            }

            return businessObjectApi;
        }
    }
}
