/*
 * Reads the locally stored schema for a business object ID. The result is null when there is none,
 * and SingleOrDefault throws if several rows share that ID.
 */
using System.Linq;
using FieldServiceApp.Helpers.Swagger.Client;
using FieldServiceApp.Helpers.Swagger.Model;
using Newtonsoft.Json;
using SQLite;

namespace FieldServiceApp.Helpers.Sqlite.SqlClasses
{
    public class SqlSchemaResponse
    {
        public SchemaResponse GetSchemaResponseByBusObId(string busObId)
        { 
            return SqlDbBase.Instance.DatabaseConnection.Table<SchemaResponse>()
                .SingleOrDefault(x => x.BusObId == busObId);
        }
    }
}
