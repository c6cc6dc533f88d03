using System.Collections.Concurrent;
using System.Collections.Generic;

namespace FieldServiceApp.Helpers.Swagger.Client
{
    /// <summary>
    /// The settings of a Lannevia API class: the base path and the headers sent with every request.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// The configuration shared by all API classes, so that they share the Authorization header.
        /// </summary>
        public static Configuration Default { get; } = new Configuration();

        /// <summary>
        /// The base path of the Lannevia API, e.g. http://127.0.0.1:5000/LanneviaAPI
        /// </summary>
        public string BasePath { get; set; }

        /// <summary>
        /// The headers sent with every request (e.g. Authorization).
        /// </summary>
        public IDictionary<string, string> DefaultHeader { get; } = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Adds or replaces a default header.
        /// </summary>
        public void AddDefaultHeader(string key, string value)
        {
            // The indexer replaces an existing key instead of throwing as Add would. The backing
            // ConcurrentDictionary lets one thread set a header while others read the headers.
            DefaultHeader[key] = value;
        }
    }
}
