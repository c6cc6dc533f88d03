using System;
using FieldServiceApp.Helpers.Swagger.Api;
using FieldServiceApp.Helpers.Swagger.Client;
using FieldServiceApp.Models;

namespace FieldServiceApp.Helpers.LanneviaConnector
{
    /// <summary>
    /// The base of the Lannevia connectors: points the Swagger API at the server of the company code,
    /// adds the token header and turns errors into null results (shown to the user when verbose).
    /// </summary>
    /// <typeparam name="TApi">The Swagger API class.</typeparam>
    public abstract class LanneviaApi<TApi> where TApi : ApiBase, new()
    {
        /// <summary>
        /// One API instance per connector, so its default headers persist between calls.
        /// </summary>
        protected readonly TApi Api = new TApi();

        /// <summary>
        /// Sets the base path of the API from the company code (see <see cref="Connections"/>).
        /// </summary>
        protected void Configure()
        {
            var connection = new Connections().GetConnectionConfiguration();
            // Configured on every call, so a changed company code applies to the next call. No
            // connection leaves the base path null.
            Api.Configuration.BasePath = connection == null ? null : connection.ConnectionString + connection.LanneviaAPI;
        }

        /// <summary>
        /// Calls the API with a valid token.
        /// </summary>
        /// <param name="call">The API call.</param>
        /// <param name="verbose">Show an error to the user.</param>
        /// <param name="authorize">The call needs the token header.</param>
        /// <returns>The result, or the default (null) when the call failed.</returns>
        protected T Call<T>(Func<TApi, T> call, bool verbose, bool authorize = true)
        {
            try
            {
                Configure();
                // A null from CheckApiHeader ends the call here without calling the API.
                if (authorize && LanneviaApiHeaders.CheckApiHeader(Api) == null)
                {
                    if (verbose)
                        Display.DisplayMessage("Lannevia login error", "Could not log in to Lannevia with the stored user name and password.", "OK");
                    return default;
                }

                // Only ApiException is caught; other exceptions reach the caller.
                return call(Api);
            }
            catch (ApiException e)
            {
                // the server no longer knows the token: log in anew on the next call
                if (e.ErrorCode == 401)
                    StaticData.ActiveToken = null;
                if (verbose)
                    Display.DisplayMessage("Lannevia error", e.Message, "OK");
                return default;
            }
        }
    }
}
