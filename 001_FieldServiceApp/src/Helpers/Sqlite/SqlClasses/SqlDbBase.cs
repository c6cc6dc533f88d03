/*
 * Holds one process-wide SQLite connection to the active authenticated user's database. It is
 * opened lazily through the platform IDatabaseConnection service with read-write, create and
 * full-mutex flags and that user's key. The Sql helper classes reach the database through
 * Instance.DatabaseConnection. Setting Instance to null drops both the instance and the
 * connection, so the next access opens a connection again, for example for another user.
 */
using FieldServiceApp.Helpers.Interfaces;
using SQLite;
using System.Linq;
using Xamarin.Forms;

namespace FieldServiceApp.Helpers.Sqlite.SqlClasses
{
    public class SqlDbBase
    {
        private static SQLiteConnection _dataConnection;
        private static SqlDbBase _instance;

        public SqlDbBase()
        {
            if (_dataConnection != null)
                return;

            _dataConnection = DependencyService.Get<IDatabaseConnection>().DbConnection(Models.StaticData.ActiveAuthenticatedUser.DatabaseName, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, true, Models.StaticData.ActiveAuthenticatedUser.DbKey);
        }

        public static SqlDbBase Instance
        {
            get { return _instance ?? (_instance = new SqlDbBase()); }
            set
            {
                // Non-null assignments are ignored; only assigning null resets the shared state.
                if (value != null)
                    return;

                _dataConnection = null;
                _instance = null;
            }
        }

        public SQLiteConnection DatabaseConnection => _dataConnection;

        public void DeleteDb()
        {
            _dataConnection.Commit();
            _dataConnection.Close();
            _dataConnection.Dispose();
            DependencyService.Get<IDatabaseConnection>().DeleteDatabase(_dataConnection.DatabasePath);
        }

        public bool TableExists(string tableName)
        {
            return Instance.DatabaseConnection.TableMappings.SingleOrDefault(x => x.TableName == tableName) != null;
        }
    }
}
