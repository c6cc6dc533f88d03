using System.Collections.Generic;
using System.Runtime.Serialization;

namespace FieldServiceApp.Helpers.Swagger.Model
{
    /// <summary>
    /// An ad-hoc search of the records of a business object.
    /// </summary>
    [DataContract]
    public class SearchResultsRequest
    {
        [DataMember(Name = "busObId")]
        public string BusObId { get; set; }

        /// <summary>
        /// The field ids to return; all fields when empty.
        /// </summary>
        [DataMember(Name = "fields")]
        public List<string> Fields { get; set; }

        /// <summary>
        /// Filters on one field id are ORed, filters on different field ids are ANDed.
        /// </summary>
        [DataMember(Name = "filters")]
        public List<FilterInfo> Filters { get; set; }

        /// <summary>
        /// These flags are nullable, so an unset flag can be told apart from false.
        /// </summary>
        [DataMember(Name = "includeAllFields")]
        public bool? IncludeAllFields { get; set; }

        [DataMember(Name = "includeSchema")]
        public bool? IncludeSchema { get; set; }

        [DataMember(Name = "pageSize")]
        public int? PageSize { get; set; }
    }

    /// <summary>
    /// A search filter: field id, operator (eq, gt ...) and value.
    /// </summary>
    [DataContract]
    public class FilterInfo
    {
        [DataMember(Name = "fieldId")]
        public string FieldId { get; set; }

        /// <summary>
        /// Operator is plain text; nothing here checks it against a set of values.
        /// </summary>
        [DataMember(Name = "operator")]
        public string Operator { get; set; }

        [DataMember(Name = "value")]
        public string Value { get; set; }
    }

    /// <summary>
    /// The records found by a search.
    /// </summary>
    [DataContract]
    public class SearchResultsResponse
    {
        /// <summary>
        /// BusinessObjects holds one page; compare its count with TotalRows to see whether more
        /// pages remain. For example, 50 records with TotalRows 120 leaves 70 to fetch.
        /// </summary>
        [DataMember(Name = "businessObjects")]
        public List<ReadResponse> BusinessObjects { get; set; }

        /// <summary>
        /// The number of all records found (not only this page).
        /// </summary>
        [DataMember(Name = "totalRows")]
        public long TotalRows { get; set; }
    }

    /// <summary>
    /// A field name and the text it must contain, for a search on a business object type.
    /// </summary>
    [DataContract]
    public class SearchFilterField
    {
        /// <summary>
        /// Unlike FilterInfo, this names the field by its name, not its field id.
        /// </summary>
        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "value")]
        public string Value { get; set; }
    }
}
