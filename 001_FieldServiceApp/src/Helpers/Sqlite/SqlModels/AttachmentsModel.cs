using SQLite;

namespace FieldServiceApp.Helpers.Sqlite.SqlModels
{
    /// <summary>
    /// Attachment (photo, signature) waiting to be uploaded to its Lannevia business object
    /// </summary>
    public class AttachmentsModel
    {
        /// <summary>
        /// Assigned on insert. Reading by ascending Id gives insertion order.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string BusObId { get; set; }

        public string BusObRecId { get; set; }

        public string FileName { get; set; }

        public byte[] Body { get; set; }

        public int Offset { get; set; }

        public int TotalSize { get; set; }
    }
}
