/*
 * Reads the cached template for a business object ID. The result is null when none is stored, and
 * SingleOrDefault throws if more than one row matches.
 */
using System.Linq;
using FieldServiceApp.Helpers.Swagger.Client;
using FieldServiceApp.Helpers.Swagger.Model;
using Newtonsoft.Json;
using SQLite;

namespace FieldServiceApp.Helpers.Sqlite.SqlClasses
{
    public class SqlTemplateResponse
    {
        public TemplateResponse GetTemplateResponseByBusObId(string busObId)
        {
            return SqlDbBase.Instance.DatabaseConnection.Table<TemplateResponse>()
                .SingleOrDefault(x => x.BusObId == busObId);
        }
    }
}
