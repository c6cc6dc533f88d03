using FieldServiceApp.Helpers.Interfaces;
using FieldServiceApp.Helpers.Sqlite.SqlModels;
using SQLite;
using Xamarin.Forms;

namespace FieldServiceApp.Helpers.Sqlite
{
    /// <summary>
    /// Store of the users authenticated on this device, read before the login opens the user's own database
    /// </summary>
    public class SqlPreSetup
    {
        private const string DatabaseName = "PreSetup.db3";

        /// <summary>
        /// Every call opens a new connection, which the caller must dispose. CreateTable makes sure
        /// the table exists before the first read.
        /// </summary>
        private static SQLiteConnection Open()
        {
            // FullMutex serialises use of the connection across threads.
            var connection = DependencyService.Get<IDatabaseConnection>().DbConnection(DatabaseName, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, true, null);
            connection.CreateTable<AuthenticatedUser>();
            return connection;
        }

        public AuthenticatedUser GetAuthenticatedUser(string userName)
        {
            using var connection = Open();
            // Find looks up by primary key and returns null when no user with that key is stored.
            return connection.Find<AuthenticatedUser>(userName);
        }

        public int StoreOrUpdateAuthenticatedUser(AuthenticatedUser authenticatedUser)
        {
            using var connection = Open();
            // InsertOrReplace overwrites a row with the same primary key, so storing a user twice
            // keeps one row holding the latest values.
            return connection.InsertOrReplace(authenticatedUser);
        }

        /// <summary>
        /// Deletes the store of the authenticated users
        /// </summary>
        public void DeleteDb()
        {
            // Opening creates the file if it is missing. The path is read and the connection
            // closed before the delete, so the file is not held open while it is deleted.
            string path;
            using (var connection = Open())
                path = connection.DatabasePath;
            DependencyService.Get<IDatabaseConnection>().DeleteDatabase(path);
        }
    }
}
