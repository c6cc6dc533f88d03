using SQLite;

namespace FieldServiceApp.Helpers.Sqlite.SqlModels
{
    /// <summary>
    /// Queued save request of a business object (Fields as JSON), uploaded when connectivity returns
    /// </summary>
    public class BusinessObjectUploadModel
    {
        /// <summary>
        /// Assigned on insert. The queue is read by ascending Id, so uploads keep the order they
        /// were saved in.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string BusObId { get; set; }

        public string BusObRecId { get; set; }

        public string BusObPublicId { get; set; }

        public string CacheKey { get; set; }

        public string CacheScope { get; set; }

        public string Fields { get; set; }

        /// <summary>
        /// Null when the save request had none.
        /// </summary>
        public bool? Persist { get; set; }

        /// <summary>
        /// UploadType name: "Update" for a change of a stored record, anything else for a new record
        /// </summary>
        public string UploadType { get; set; }
    }
}
