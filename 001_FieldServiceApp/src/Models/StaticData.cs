using FieldServiceApp.Helpers.Sqlite.SqlModels;
using FieldServiceApp.Helpers.Sqlite.SqlModels.BusinessObjects.Lookup;
using FieldServiceApp.Helpers.Swagger.Model;

namespace FieldServiceApp.Models
{
    /// <summary>
    /// The state of the logged in session.
    /// </summary>
    public static class StaticData
    {
        /// <summary>
        /// Whether a user has logged in.
        /// </summary>
        public static bool IsLoggedIn { get; set; }

        /// <summary>
        /// The Lannevia user of the session.
        /// </summary>
        public static UserV2 ActiveUser { get; set; }

        /// <summary>
        /// The local entry of the user: database name and key, and the state of the database.
        /// </summary>
        public static AuthenticatedUser ActiveAuthenticatedUser { get; set; }

        /// <summary>
        /// The Lannevia service information (API version, culture of the server).
        /// </summary>
        public static ServiceInfoResponse ActiveServiceInfo { get; set; }

        /// <summary>
        /// The access token of the session.
        /// </summary>
        public static TokenResponse ActiveToken { get; set; }

        /// <summary>
        /// The time event that has been started and not yet ended.
        /// </summary>
        public static TimeEvents ActiveTimeEvents { get; set; }

        /// <summary>
        /// Whether the no connection page is being shown.
        /// </summary>
        public static bool ConnectivityPageShown { get; set; }
    }
}
