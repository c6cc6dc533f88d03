using System.Runtime.Serialization;

namespace FieldServiceApp.Helpers.Swagger.Model
{
    /// <summary>
    /// The token of the Lannevia token service.
    /// </summary>
    [DataContract]
    public class TokenResponse
    {
        /// <summary>
        /// The token JSON uses underscores and a leading dot (.expires), which the DataMember names
        /// map onto the C# names.
        /// </summary>
        [DataMember(Name = "access_token")]
        public string AccessToken { get; set; }

        [DataMember(Name = "refresh_token")]
        public string RefreshToken { get; set; }

        /// <summary>
        /// When the access token expires (RFC 1123, UTC).
        /// </summary>
        [DataMember(Name = ".expires")]
        public string Expires { get; set; }
    }

    /// <summary>
    /// The information of the Lannevia service.
    /// </summary>
    [DataContract]
    public class ServiceInfoResponse
    {
        [DataMember(Name = "apiVersion")]
        public string ApiVersion { get; set; }

        /// <summary>
        /// The culture of the server; dates are exchanged in its format.
        /// </summary>
        [DataMember(Name = "csmCulture")]
        public string CsmCulture { get; set; }
    }
}
