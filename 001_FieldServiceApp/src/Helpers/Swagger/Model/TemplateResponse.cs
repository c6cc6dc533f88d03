using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using SQLite;

namespace FieldServiceApp.Helpers.Swagger.Model
{
    /// <summary>
    /// The request for the template (the empty fields) of a business object.
    /// </summary>
    [DataContract]
    public class TemplateRequest
    {
        [DataMember(Name = "busObId")]
        public string BusObId { get; set; }

        [DataMember(Name = "includeAll")]
        public bool? IncludeAll { get; set; }

        [DataMember(Name = "includeRequired")]
        public bool? IncludeRequired { get; set; }
    }

    /// <summary>
    /// The template of a business object; also the SQLite table of the downloaded templates.
    /// </summary>
    [DataContract]
    public class TemplateResponse
    {
        #region Properties
        /// <summary>
        /// The business object of the template (set by the app).
        /// </summary>
        [PrimaryKey]
        public string BusObId { get; set; }

        /// <summary>
        /// The name of the business object (set by the app).
        /// </summary>
        public string BusObName { get; set; }

        /// <summary>
        /// BusObId and BusObName carry no DataMember, so the JSON response leaves them null.
        /// BusObId must be filled in before the row is stored, as it is the primary key.
        /// </summary>
        [Ignore]
        [DataMember(Name = "fields")]
        public List<FieldTemplateItem> Fields { get; set; }

        /// <summary>
        /// The fields as JSON: the SQLite column of <see cref="Fields"/>.
        /// </summary>
        public string FieldString
        {
            // A null list serializes to the JSON text null and reads back as null.
            get => JsonConvert.SerializeObject(Fields);
            set => Fields = value == null ? null : JsonConvert.DeserializeObject<List<FieldTemplateItem>>(value);
        }
        #endregion
    }
}
