using SQLite;

namespace FieldServiceApp.Helpers.Sqlite.SqlModels
{
    /// <summary>
    /// A user that has logged in on this device: which database is his and how far it is set up
    /// </summary>
    public class AuthenticatedUser
    {
        /// <summary>
        /// One row per login name.
        /// </summary>
        [PrimaryKey]
        public string UserName { get; set; }

        public string DatabaseName { get; set; }

        /// <summary>
        /// Used as the SQLite key when SqlDbBase opens DatabaseName.
        /// </summary>
        public string DbKey { get; set; }

        public bool DatabaseInitialized { get; set; }

        /// <summary>
        /// App version and build the database was set up with
        /// </summary>
        public string Version { get; set; }

        public string Build { get; set; }
    }
}
