using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace FieldServiceApp.Helpers.Swagger.Model
{
    /// <summary>
    /// Creates (empty BusObRecId) or updates a business object record.
    /// </summary>
    [DataContract]
    public class SaveRequest
    {
        /// <summary>
        /// Where the server caches a record that is not persisted.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum CacheScopeEnum
        {
            /// <summary>
            /// This enum is a separate type from RelatedSaveRequest.CacheScopeEnum; the two share
            /// names but need a cast to convert.
            /// </summary>
            Tenant,
            User,
            Session
        }

        #region Properties
        [DataMember(Name = "busObId")]
        public string BusObId { get; set; }

        [DataMember(Name = "busObPublicId")]
        public string BusObPublicId { get; set; }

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

        /// <summary>
        /// Sets the value of a field of the request and marks it dirty.
        /// </summary>
        /// <returns>True when the request has the field.</returns>
        public bool SetFieldInformation(string value, string fieldName)
        {
            // addIfMissing is false here, so a name not in Fields, or a null Fields, returns false
            // and leaves the request unchanged.
            return FieldTemplateItem.Set(Fields, fieldName, value, false);
        }
    }

    /// <summary>
    /// The result of a save.
    /// </summary>
    [DataContract]
    public class SaveResponse
    {
        [DataMember(Name = "busObPublicId")]
        public string BusObPublicId { get; set; }

        [DataMember(Name = "busObRecId")]
        public string BusObRecId { get; set; }

        /// <summary>
        /// A missing flag reads as null, not false.
        /// </summary>
        [DataMember(Name = "hasError")]
        public bool? HasError { get; set; }
    }
}
