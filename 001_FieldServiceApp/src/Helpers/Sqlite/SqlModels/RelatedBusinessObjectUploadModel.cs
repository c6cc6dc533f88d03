/*
 * Declares a SQLite row for one pending save of a related business object. The parent's three ids
 * and the relationship id locate where the object belongs. The child's ids, the cache key and
 * scope, the persist flag and the upload type describe the save, and Fields holds its values as
 * text.
 */
using SQLite;

namespace FieldServiceApp.Helpers.Sqlite.SqlModels
{
    /// <summary>
    /// Queued save request of a business object related to a parent (Fields as JSON)
    /// </summary>
    public class RelatedBusinessObjectUploadModel
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string ParentBusObId { get; set; }

        public string ParentBusObPublicId { get; set; }

        public string ParentBusObRecId { get; set; }

        public string RelationshipId { get; set; }

        public string BusObId { get; set; }

        public string BusObRecId { get; set; }

        public string BusObPublicId { get; set; }

        public string CacheKey { get; set; }

        public string CacheScope { get; set; }

        public string Fields { get; set; }

        public bool? Persist { get; set; }

        public string UploadType { get; set; }
    }
}
