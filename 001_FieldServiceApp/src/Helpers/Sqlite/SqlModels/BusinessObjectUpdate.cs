using System;
using SQLite;

namespace FieldServiceApp.Helpers.Sqlite.SqlModels
{
    /// <summary>
    /// Time of the last download of a business object type, the start of the next incremental update
    /// </summary>
    public class BusinessObjectUpdate
    {
        /// <summary>
        /// One row per business object id.
        /// </summary>
        [PrimaryKey]
        public string BusObId { get; set; }

        public DateTime LastUpdated { get; set; }
    }
}
