/*
 * Registered with the Xamarin.Forms dependency service as IDatabaseConnection. DbConnection joins
 * the database name to the app data folder and opens it with the given flags, ticks setting and
 * key.
 */
using System.IO;
using FieldServiceApp.Helpers.Interfaces;
using SQLite;
using Xamarin.Essentials;
using Xamarin.Forms;

[assembly: Dependency(typeof(FieldServiceApp.Helpers.Sqlite.DatabaseConnection))]
namespace FieldServiceApp.Helpers.Sqlite
{
    /// <summary>
    /// Opens and deletes the SQLite database files in the app data folder
    /// </summary>
    public class DatabaseConnection : IDatabaseConnection
    {
        public SQLiteConnection DbConnection(string databaseName, SQLiteOpenFlags flags, bool storeDateTimeAsTicks, string key)
        {
            var path = Path.Combine(FileSystem.AppDataDirectory, databaseName);
            return new SQLiteConnection(new SQLiteConnectionString(path, flags, storeDateTimeAsTicks, key));
        }

        /// <summary>
        /// Takes a full path rather than a name, so the caller must join it with the app data
        /// folder itself.
        /// </summary>
        public void DeleteDatabase(string path)
        {
            File.Delete(path);
        }
    }
}
