using System;
using System.Net.Http;
using FieldServiceApp.Helpers.Swagger.Client;

namespace FieldServiceApp.Helpers.Swagger.Api
{
    /// <summary>
    /// The base of the Lannevia API classes: their configuration and the HTTP verbs.
    /// </summary>
    public abstract class ApiBase : IApiAccessor
    {
        /// <summary>
        /// Every instance starts with Configuration.Default; assign another Configuration to use a
        /// different base path or headers.
        /// </summary>
        public Configuration Configuration { get; set; } = Configuration.Default;

        public string GetBasePath()
        {
            return Configuration.BasePath;
        }

        #region Requests
        protected T Get<T>(string operation, string path)
        {
            return ApiClient.CallApi<T>(Configuration, operation, HttpMethod.Get, path);
        }

        /// <summary>
        /// Posts a body: JSON, unless it already is HttpContent.
        /// </summary>
        protected T Post<T>(string operation, string path, object body)
        {
            // Form and binary bodies are already HttpContent and pass through unchanged. Any other
            // object is sent as JSON with null members left out.
            return ApiClient.CallApi<T>(Configuration, operation, HttpMethod.Post, path, body as HttpContent ?? ApiClient.JsonContent(body));
        }

        protected T Delete<T>(string operation, string path)
        {
            return ApiClient.CallApi<T>(Configuration, operation, HttpMethod.Delete, path);
        }

        /// <summary>
        /// Escapes a path segment or query value.
        /// </summary>
        protected static string Escape(object value)
        {
            // Null becomes an empty segment, and reserved characters are percent-encoded, e.g. "a
            // b/c" gives "a%20b%2Fc", so the value stays a single segment.
            return Uri.EscapeDataString(value?.ToString() ?? string.Empty);
        }
        #endregion
    }
}
