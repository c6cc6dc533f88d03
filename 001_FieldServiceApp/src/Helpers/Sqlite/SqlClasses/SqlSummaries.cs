/*
 * Looks up cached business object summaries by name or by ID. The constructor creates the Summary
 * table if needed, so a lookup on a fresh database returns null instead of failing.
 */
using System.Linq;
using FieldServiceApp.Helpers.Swagger.Client;
using FieldServiceApp.Helpers.Swagger.Model;
using Newtonsoft.Json;
using SQLite;

namespace FieldServiceApp.Helpers.Sqlite.SqlClasses
{
    public class SqlSummaries
    {
        public SqlSummaries()
        {
            SqlDbBase.Instance.DatabaseConnection.CreateTable<Summary>();
        }

        public Summary GetLanneviaSummaryByName(string busObName)
        {
            return SqlDbBase.Instance.DatabaseConnection.Table<Summary>()
                .SingleOrDefault(x => x.Name == busObName);
        }
        public Summary GetLanneviaSummaryByBusObId(string busObId)
        {
            return SqlDbBase.Instance.DatabaseConnection.Table<Summary>()
                .SingleOrDefault(x => x.BusObId == busObId);
        }
    }

}
