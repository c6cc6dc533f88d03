using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace FieldServiceApp.Helpers.Swagger.Model
{
    /// <summary>
    /// Creates (empty BusObRecId) or updates a record related to a parent record through a relationship.
    /// </summary>
    [DataContract]
    public class RelatedSaveRequest
    {
        /// <summary>
        /// Where the server caches a record that is not persisted.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum CacheScopeEnum
        {
            /// <summary>
            /// StringEnumConverter sends the member name, e.g. "Tenant", not its number, so
            /// renaming a member changes the text sent.
            /// </summary>
            Tenant,
            User,
            Session
        }

        #region Properties
        [DataMember(Name = "parentBusObId")]
        public string ParentBusObId { get; set; }

        [DataMember(Name = "parentBusObPublicId")]
        public string ParentBusObPublicId { get; set; }

        [DataMember(Name = "parentBusObRecId")]
        public string ParentBusObRecId { get; set; }

        [DataMember(Name = "relationshipId")]
        public string RelationshipId { get; set; }

        [DataMember(Name = "busObId")]
        public string BusObId { get; set; }

        [DataMember(Name = "busObPublicId")]
        public string BusObPublicId { get; set; }

        /// <summary>
        /// Leave empty to create a related record; set it to update an existing one.
        /// </summary>
        [DataMember(Name = "busObRecId")]
        public string BusObRecId { get; set; }

        [DataMember(Name = "cacheKey")]
        public string CacheKey { get; set; }

        [DataMember(Name = "cacheScope")]
        public CacheScopeEnum? CacheScope { get; set; }

        [DataMember(Name = "fields")]
        public List<FieldTemplateItem> Fields { get; set; }

        [DataMember(Name = "persist")]
        public bool? Persist { get; set; }
        #endregion
    }

    /// <summary>
    /// The result of a related save.
    /// </summary>
    [DataContract]
    public class RelatedSaveResponse
    {
        [DataMember(Name = "busObPublicId")]
        public string BusObPublicId { get; set; }

        [DataMember(Name = "busObRecId")]
        public string BusObRecId { get; set; }

        /// <summary>
        /// HasError is nullable, so a response without the flag reads as null, not false.
        /// </summary>
        [DataMember(Name = "hasError")]
        public bool? HasError { get; set; }
    }

    /// <summary>
    /// The records related to a parent record through a relationship.
    /// </summary>
    [DataContract]
    public class RelatedBusinessObjectResponse
    {
        /// <summary>
        /// The related records are ReadResponse objects, so the same field helpers read their
        /// values.
        /// </summary>
        [DataMember(Name = "relatedBusinessObjects")]
        public List<ReadResponse> RelatedBusinessObjects { get; set; }
    }
}
