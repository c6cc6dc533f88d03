namespace FieldServiceApp.Models.Enum
{
    /// <summary>
    /// The state of the Lannevia token after <c>LanneviaServiceApi.CheckTokenResponse()</c>.
    /// </summary>
    public enum ServiceTokenStatus
    {
        /// <summary>The active token is still valid.</summary>
        Valid,
        /// <summary>A new token was obtained (refresh token or stored credentials); the authorization header must be renewed.</summary>
        Renewed,
        /// <summary>No token could be obtained: the user has to log in anew.</summary>
        NewToken
    }
}
