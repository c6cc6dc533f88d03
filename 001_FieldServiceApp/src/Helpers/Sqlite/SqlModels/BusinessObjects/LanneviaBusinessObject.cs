using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FieldServiceApp.Helpers.Sqlite.SqlClasses;
using FieldServiceApp.Helpers.Swagger.Model;
using FieldServiceApp.Models;
using SQLite;

namespace FieldServiceApp.Helpers.Sqlite.SqlModels.BusinessObjects
{
    /// <summary>
    /// A Lannevia business object kept in its own SQLite table (lookups, time sheets).
    /// The properties of a subclass carry the names of the Lannevia fields.
    /// </summary>
    [Newtonsoft.Json.JsonObject]
    public abstract class LanneviaBusinessObject
    {
        [Newtonsoft.Json.JsonProperty]
        public string BusObId { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public string BusObPublicId { get; set; }

        /// <summary>
        /// The record id is the key, so storing the same record again matches the same row.
        /// </summary>
        [PrimaryKey]
        [Newtonsoft.Json.JsonProperty]
        public string BusObRecId { get; set; }

        /// <summary>
        /// Name of the Lannevia business object summary, by default the class name
        /// </summary>
        [Ignore]
        [Newtonsoft.Json.JsonIgnore]
        public virtual string Name => GetType().Name;

        #region table

        /// <summary>
        /// GetType gives the subclass, so each subclass works on its own table.
        /// </summary>
        public virtual void DropTable()
        {
            SqlDbBase.Instance.DatabaseConnection.DropTable(SqlDbBase.Instance.DatabaseConnection.GetMapping(GetType()));
        }

        public virtual CreateTableResult Initialize()
        {
            return SqlDbBase.Instance.DatabaseConnection.CreateTable(GetType());
        }

        public virtual int DeleteAllItems()
        {
            return SqlDbBase.Instance.DatabaseConnection.DeleteAll(SqlDbBase.Instance.DatabaseConnection.GetMapping(GetType()));
        }

        #endregion

        #region Lannevia

        /// <summary>
        /// Creates the table row of a downloaded record: each property is read from the field of the same name
        /// </summary>
        public virtual LanneviaBusinessObject CreateSqlModel(ReadResponse readResponse)
        {
            if (readResponse == null)
                return null;

            // A new instance of the same subclass, which needs a public parameterless constructor.
            var sqlModel = (LanneviaBusinessObject)Activator.CreateInstance(GetType());
            sqlModel.BusObId = readResponse.BusObId;
            sqlModel.BusObPublicId = readResponse.BusObPublicId;
            sqlModel.BusObRecId = readResponse.BusObRecId;

            // Values are parsed with the server culture, e.g. "1,5" becomes 1.5 under a culture
            // with a decimal comma.
            var culture = CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture);
            // Only writable properties declared by subclasses; the three base ids are set above.
            foreach (var property in GetType().GetProperties().Where(x => x.CanWrite && x.DeclaringType != typeof(LanneviaBusinessObject)))
            {
                var value = readResponse.ReadFieldInformation(property.Name);
                // An empty or missing field leaves the property at its default.
                if (!string.IsNullOrEmpty(value))
                    property.SetValue(sqlModel, Convert.ChangeType(value, property.PropertyType, culture));
            }

            return sqlModel;
        }

        /// <summary>
        /// The field ids of the properties, taken from the stored schema of the business object
        /// </summary>
        public List<string> GetFields()
        {
            // The summary is looked up by Name, so a subclass whose class name differs from the
            // summary name must override Name.
            var summary = new SqlSummaries().GetLanneviaSummaryByName(Name);
            var schema = new SqlSchemaResponse().GetSchemaResponseByBusObId(summary.BusObId);
            // Properties with no field definition of the same name are left out; the order follows
            // GetProperties.
            return GetType().GetProperties()
                .Select(property => schema.FieldDefinitions.SingleOrDefault(x => x.Name == property.Name)?.FieldId)
                .Where(fieldId => !string.IsNullOrEmpty(fieldId))
                .ToList();
        }

        /// <summary>
        /// The filters that select the records to download: all of them
        /// </summary>
        public List<FilterInfo> CreateSearchFilter()
        {
            // An empty list sets no filter, so every record is downloaded.
            return new List<FilterInfo>();
        }

        #endregion
    }
}
