/*
 * Keeps a local SQLite table of related business objects, each row linking a parent record to one
 * child record along with the child's fields. The class offers deletes and lookups by combinations
 * of parent and child IDs, and an update-or-insert keyed on the parent/child pair. Most methods
 * catch SQLiteException, show a dialog, and return 0 or null, so callers see a failure the same
 * way as "nothing found".
 */
using System;
using System.Linq;
using FieldServiceApp.Helpers.Swagger.Client;
using FieldServiceApp.Helpers.Swagger.Model;
using SQLite;

namespace FieldServiceApp.Helpers.Sqlite.SqlClasses
{
    public class SqlRelatedBusinessObject
    {
        /// <summary>
        /// sqlite-net's CreateTable creates the table if it is missing, so each instance can be
        /// used right after construction.
        /// </summary>
        public SqlRelatedBusinessObject()
        {
            SqlDbBase.Instance.DatabaseConnection.CreateTable<RelatedBusinessResponse>();
        }


        /// <summary>
        /// Returns the number of rows deleted, which is 0 both when nothing matched and after an
        /// SQL error.
        /// </summary>
        public int DeleteRelatedBusinessObjectByParentBusObRecId(string parentBusObRecId)
        {
            try
            {
                return SqlDbBase.Instance.DatabaseConnection.Execute("DELETE FROM RelatedBusinessResponse WHERE ParentBusObRecId=?", parentBusObRecId);
            }
            catch (SQLiteException ex)
            {
                Display.DisplayMessage("SQL error RelatedBusinessResponse", ex.Message, "OK");
                return 0;
            }
        }

        public int DeleteRelatedBusinessObjectByBusObIdAndParentBusObRecId(string busObId, string parentBusObRecId)
        {
            try
            {
                return SqlDbBase.Instance.DatabaseConnection.Execute("DELETE FROM RelatedBusinessResponse WHERE BusObId=? AND ParentBusObRecId=?", busObId, parentBusObRecId);
            }
            catch (SQLiteException ex)
            {
                Display.DisplayMessage("SQL error RelatedBusinessResponse", ex.Message, "OK");
                return 0;
            }
        }

        /// <summary>
        /// Returns a deferred TableQuery; the SQL runs only when the caller enumerates it.
        /// </summary>
        public TableQuery<RelatedBusinessResponse> GetRelatedBusinessObjectsListByParentBusObRecIdAndBusObId(string parentBusObRecId, string busObId)
        {
            try
            {
                return SqlDbBase.Instance.DatabaseConnection.Table<RelatedBusinessResponse>().Where(x => x.ParentBusObRecId == parentBusObRecId && x.BusObId == busObId);
            }
            catch (SQLiteException ex)
            {
                Display.DisplayMessage("SQL error RelatedBusinessResponse", ex.Message, "OK");
                return null;
            }
        }
        /// <summary>
        /// SingleOrDefault gives null when no row matches and throws InvalidOperationException when
        /// several do, which the SQLiteException handler does not catch.
        /// </summary>
        public RelatedBusinessResponse GetRelatedBusinessObjectsByParentBusObRecIdAndBusObId(string parentBusObRecId, string busObId)
        {
            try
            {
                return SqlDbBase.Instance.DatabaseConnection.Table<RelatedBusinessResponse>()
                    .SingleOrDefault(x => x.ParentBusObRecId == parentBusObRecId && x.BusObId == busObId);
            }
            catch (SQLiteException ex)
            {
                Display.DisplayMessage("SQL error RelatedBusinessResponse", ex.Message, "OK");
                return null;
            }
        }
        public RelatedBusinessResponse GetRelatedBusinessObjectsByParentBusObIdAndParentBusObRecIdAndBusObRecId(string parentBusObId, string parentBusObRecId, string busObRecId)
        {
            try
            {
                return SqlDbBase.Instance.DatabaseConnection.Table<RelatedBusinessResponse>()
                    .SingleOrDefault(x => x.ParentBusObId == parentBusObId && x.ParentBusObRecId == parentBusObRecId && x.BusObRecId == busObRecId);
            }
            catch (SQLiteException ex)
            {
                Display.DisplayMessage("SQL error RelatedBusinessResponse", ex.Message, "OK");
                return null;
            }
        }


        public RelatedBusinessResponse GetRelatedBusinessObjectsByParentBusObRecIdAndBusObRecId(string parentBusObRecId, string busObRecId)
        {
            // An empty or null ID returns null without querying.
            if (string.IsNullOrEmpty(parentBusObRecId) || string.IsNullOrEmpty(busObRecId))
            {
                return null;
            }
            try
            {
                return SqlDbBase.Instance.DatabaseConnection.Table<RelatedBusinessResponse>()
                    .SingleOrDefault(x => x.ParentBusObRecId == parentBusObRecId && x.BusObRecId == busObRecId);
            }
            catch (SQLiteException ex)
            {
                Display.DisplayMessage("SQL error RelatedBusinessResponse", ex.Message, "OK");
                return null;
            }
        }

        /// <summary>
        /// Performs an upsert. Update matches on the primary key and returns 0 if no row exists,
        /// and only then is the row inserted. The result is the affected-row count, or 0 for null
        /// input or an SQL error.
        /// </summary>
        public int StoreOrUpdateRelatedBusinessObject(ReadResponse parentReadResponse, ReadResponse childReadResponse)
        {
            if (parentReadResponse == null || childReadResponse == null)
            {
                return 0;
            }
            try
            {
                var relatedBusinessResponse = CreateLanneviaRelatedBusinessObjectModel(parentReadResponse, childReadResponse);

                var rowCount = SqlDbBase.Instance.DatabaseConnection.Update(relatedBusinessResponse);
                if (rowCount == 0)
                {
                    rowCount = SqlDbBase.Instance.DatabaseConnection.Insert(relatedBusinessResponse);
                }

                return rowCount;
            }
            catch (SQLiteException ex)
            {
                Display.DisplayMessage("SQL error RelatedBusinessResponse", ex.Message, "OK");
                return 0;
            }
        }

        /// <summary>
        /// The Id joins the parent and child record IDs with a colon, for example "A1" and "B7"
        /// give "A1:B7", so storing the same pair again updates the existing row. Fields is taken
        /// from the child response.
        /// </summary>
        public static RelatedBusinessResponse CreateLanneviaRelatedBusinessObjectModel(ReadResponse parentReadResponse, ReadResponse childReadResponse)
        {
            try
            {
                return new RelatedBusinessResponse
                {
                    Id = parentReadResponse.BusObRecId + ":" + childReadResponse.BusObRecId,
                    ParentBusObRecId = parentReadResponse.BusObRecId,
                    ParentBusObPublicId = parentReadResponse.BusObPublicId,
                    ParentBusObId = parentReadResponse.BusObId,
                    BusObId = childReadResponse.BusObId,
                    BusObRecId = childReadResponse.BusObRecId,
                    BusObPublicId = childReadResponse.BusObPublicId,
                    Fields = childReadResponse.Fields
                };
            }
            catch (Exception ex)
            {
                Display.DisplayMessage("SQL error RelatedBusinessResponse", ex.Message, "OK");
                return null;
            }
        }
    }
}
