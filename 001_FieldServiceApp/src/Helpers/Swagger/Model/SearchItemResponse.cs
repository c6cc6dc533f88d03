using System.Runtime.Serialization;
using SQLite;

namespace FieldServiceApp.Helpers.Swagger.Model
{
    /// <summary>
    /// The stored searches of a business object.
    /// </summary>
    [DataContract]
    public class SearchItemResponse
    {
        /// <summary>
        /// The root folder's association is the business object, and it is the key of the stored
        /// folder rows.
        /// </summary>
        [DataMember(Name = "root")]
        public SearchFolder Root { get; set; }
    }

    /// <summary>
    /// A folder of stored searches; also the SQLite table of the downloaded searches.
    /// </summary>
    [DataContract]
    public class SearchFolder
    {
        /// <summary>
        /// The business object the searches belong to.
        /// </summary>
        [PrimaryKey]
        [DataMember(Name = "association")]
        public string Association { get; set; }

        [DataMember(Name = "folderId")]
        public string FolderId { get; set; }

        [DataMember(Name = "folderName")]
        public string FolderName { get; set; }
    }

    /// <summary>
    /// A folder of one-step actions; SQLite table.
    /// </summary>
    [DataContract]
    public class ManagerFolder
    {
        /// <summary>
        /// Association is the key, so the table holds at most one folder per business object.
        /// </summary>
        [PrimaryKey]
        [DataMember(Name = "association")]
        public string Association { get; set; }
    }
}
