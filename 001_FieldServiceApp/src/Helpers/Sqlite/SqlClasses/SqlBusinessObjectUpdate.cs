/*
 * Ensures the BusinessObjectUpdate table exists on construction and fetches the single row for a
 * business object id, giving null if there is none and an exception if several match.
 */
using System.Linq;
using FieldServiceApp.Helpers.Sqlite.SqlModels;

namespace FieldServiceApp.Helpers.Sqlite.SqlClasses
{
    public class SqlBusinessObjectUpdate
    {
        public SqlBusinessObjectUpdate()
        {
            SqlDbBase.Instance.DatabaseConnection.CreateTable<BusinessObjectUpdate>();
        }

        public BusinessObjectUpdate GetLastUpdateDateTimeByBusObId(string busObId)
        {
            return SqlDbBase.Instance.DatabaseConnection.Table<BusinessObjectUpdate>().SingleOrDefault(x => x.BusObId == busObId);
        }
    }
}
