/*
 * Base class of generic helpers over the shared SqlDbBase connection. It provides an upsert for
 * any mapped object, a whole-table read, delete-all and create-table by type, and a ReadResponse
 * lookup by record id. SqlApplicationsUser and SqlOneSteps inherit these helpers.
 */
using System.Collections.Generic;
using System.Linq;
using FieldServiceApp.Helpers.Swagger.Model;
using SQLite;

namespace FieldServiceApp.Helpers.Sqlite.SqlClasses
{
    public class SqlBusinessObject
    {
        public int StoreOrUpdateLanneviaObject(object item)
        {
            if (item == null)
                return 0;

            // The runtime type, not the declared object type, selects the table mapping; a row
            // that is not yet stored updates nothing, so it is inserted instead.
            var updatedRows = SqlDbBase.Instance.DatabaseConnection.Update(item, item.GetType());

            if (updatedRows == 1)
                return updatedRows;

            return SqlDbBase.Instance.DatabaseConnection.Insert(item, item.GetType());

        }
        public List<T> GetTable<T>() where T : new()
        {
            return SqlDbBase.Instance.DatabaseConnection.Table<T>().ToList();
        }

        public int DeleteAllItems<T>() where T : new()
        {
            return SqlDbBase.Instance.DatabaseConnection.DeleteAll<T>();
        }

        public CreateTableResult CreateTable<T>() where T : new()
        {
            return SqlDbBase.Instance.DatabaseConnection.CreateTable<T>();
        }

        public ReadResponse GetLanneviaBusinessObjectByBusObRecId(string busObRecId)
        {
            return SqlDbBase.Instance.DatabaseConnection.Table<ReadResponse>().SingleOrDefault(x => x.BusObRecId == busObRecId);
        }
    }
}
