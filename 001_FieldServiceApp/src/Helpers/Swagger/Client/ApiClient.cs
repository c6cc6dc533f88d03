using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FieldServiceApp.Helpers.Swagger.Client
{
    /// <summary>
    /// Sends the requests of the Lannevia API classes and (de)serialises their JSON.
    /// The calls are synchronous, as the app makes them from background tasks.
    /// </summary>
    public static class ApiClient
    {
        #region Fields
        /// <summary>
        /// One HttpClient is shared by all calls, so connections are reused. Its default 100-second
        /// timeout surfaces as an OperationCanceledException.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient();

        /// <summary>
        /// The JSON settings of requests and responses; members that are null are not sent.
        /// </summary>
        public static readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore
        };
        #endregion

        #region Methods
        /// <summary>
        /// Creates a JSON request body.
        /// </summary>
        public static HttpContent JsonContent(object body)
        {
            return new StringContent(JsonConvert.SerializeObject(body, SerializerSettings), Encoding.UTF8, "application/json");
        }

        /// <summary>
        /// Sends a request to BasePath + path with the default headers and returns the deserialised response.
        /// </summary>
        /// <typeparam name="T">The response type; byte[] returns the raw body.</typeparam>
        /// <param name="configuration">Base path and default headers.</param>
        /// <param name="operation">The name of the API operation, used in error messages.</param>
        /// <param name="method">The HTTP method.</param>
        /// <param name="path">The path below the base path, with its query.</param>
        /// <param name="content">The request body, if any.</param>
        /// <exception cref="ApiException">The server could not be reached or answered with an error status.</exception>
        public static T CallApi<T>(Configuration configuration, string operation, HttpMethod method, string path, HttpContent content = null)
        {
            HttpResponseMessage response;
            byte[] body;
            try
            {
                // The base path and path are plainly concatenated. Paths start with "/", so
                // BasePath should not end with one.
                var request = new HttpRequestMessage(method, configuration.BasePath + path) { Content = content };
                // TryAddWithoutValidation returns false without throwing for headers that belong
                // on content, such as Content-Type, so such defaults are silently not sent.
                foreach (var header in configuration.DefaultHeader)
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                (response, body) = Task.Run(async () =>
                {
                    var r = await Http.SendAsync(request).ConfigureAwait(false);
                    return (r, await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false));
                }).GetAwaiter().GetResult();
            }
            catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException || e is InvalidOperationException || e is UriFormatException)
            {
                throw new ApiException(0, $"Error calling {operation}: {e.Message}");
            }

            // The body is decoded as UTF-8 even for byte[] calls; in that case the text is used
            // only for error messages.
            var text = Encoding.UTF8.GetString(body);
            // The raw body text is kept on the exception along with the status code.
            if (!response.IsSuccessStatusCode)
                throw new ApiException((int)response.StatusCode, $"Error calling {operation}: {ErrorMessage(text) ?? response.ReasonPhrase}", text);

            if (typeof(T) == typeof(byte[]))
                return (T)(object)body;
            // An empty body deserialises to default(T), e.g. null for a response class.
            return JsonConvert.DeserializeObject<T>(text, SerializerSettings);
        }

        /// <summary>
        /// Reads the error message of an error body (errorMessage, or error_description of the token service).
        /// </summary>
        private static string ErrorMessage(string text)
        {
            // The message is taken from errorMessage, then error_description, then message. A body
            // that is not a JSON object falls through to the raw text, and a blank body gives null
            // so the reason phrase is used.
            try
            {
                var error = JObject.Parse(text);
                return (string)(error["errorMessage"] ?? error["error_description"] ?? error["message"]);
            }
            catch (JsonException)
            {
                return string.IsNullOrWhiteSpace(text) ? null : text;
            }
        }
        #endregion
    }
}
