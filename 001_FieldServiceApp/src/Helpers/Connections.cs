/*
 * Chooses the server connection settings from the stored company code, and gives a network check
 * that counts only full internet access as online. A code that starts with "DEVELOPMENT" has that
 * prefix removed, and the trimmed remainder becomes a plain-http host. Two exact codes map to
 * fixed hosts. Any other code yields null, so callers must handle a missing configuration.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Essentials;

namespace FieldServiceApp.Helpers
{
    public static class Connection
    {
        /// <summary>
        /// NetworkAccess values Local, ConstrainedInternet and None all return false here.
        /// </summary>
        public static bool IsConnectivity()
        {
            return Connectivity.NetworkAccess == NetworkAccess.Internet;
        }
    }
    public class Connections
    {
        public ConnectionConfiguration GetConnectionConfiguration()
        {
            // StartsWith is case-sensitive, so a lowercase prefix falls through to the switch and
            // then to null.
            if (Settings.CompanyCode.StartsWith("DEVELOPMENT"))
            {
                return new ConnectionConfiguration()
                {
                    ClientID = "CLIENT_ID_PLACEHOLDER",
                    ConnectionString = "http://" + Settings.CompanyCode.Replace("DEVELOPMENT", string.Empty).Trim(),
                    LanneviaAPI = "/LanneviaAPI",
                    LanneviaPortal = "/LanneviaPortal"
                };
            }
            
            // Codes are matched exactly, including case and with no trimming.
            switch (Settings.CompanyCode)
            {
                case "LIVEXP":
                    return new ConnectionConfiguration()
                    {
                        ClientID = "LIVE_CLIENT_ID_PLACEHOLDER",
                        ConnectionString = "https://production.example",
                        LanneviaAPI = "/LanneviaAPI",
                        LanneviaPortal = "/LanneviaPortal"
                    };
                case "DEMOXP":
                    return new ConnectionConfiguration()
                    {
                        ClientID = "CLIENT_ID_PLACEHOLDER",
                        ConnectionString = "https://staging.example",
                        LanneviaAPI = "/LanneviaAPI",
                        LanneviaPortal = "/LanneviaPortal"
                    };
                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// Holds a client id, a base URL and two path segments, one for the API and one for the portal.
    /// </summary>
    public class ConnectionConfiguration
    {
        public string ClientID { get; set; }
        public string ConnectionString { get; set; }
        public string LanneviaAPI { get; set; }
        public string LanneviaPortal { get; set; }
    }
}
