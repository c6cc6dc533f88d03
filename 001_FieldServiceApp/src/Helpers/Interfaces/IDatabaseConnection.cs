using SQLite;

namespace FieldServiceApp.Helpers.Interfaces
{
    /// <summary>
    /// Opens and deletes the SQLite databases of the app in the data folder of the device.
    /// </summary>
    public interface IDatabaseConnection
    {
        SQLiteConnection DbConnection(string databaseName, SQLiteOpenFlags flags, bool storeDateTimeAsTicks, string key);

        void DeleteDatabase(string path);
    }
}
