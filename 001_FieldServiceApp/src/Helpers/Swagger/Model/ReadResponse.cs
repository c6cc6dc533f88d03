using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using SQLite;

namespace FieldServiceApp.Helpers.Swagger.Model
{
    /// <summary>
    /// A Lannevia business object record; also the SQLite table of the downloaded records.
    /// </summary>
    [DataContract]
    public class ReadResponse
    {
        #region Properties
        [DataMember(Name = "busObId")]
        public string BusObId { get; set; }

        [DataMember(Name = "busObPublicId")]
        public string BusObPublicId { get; set; }

        /// <summary>
        /// The record id is the SQLite primary key, so it must be set before a record is stored.
        /// </summary>
        [PrimaryKey]
        [DataMember(Name = "busObRecId")]
        public string BusObRecId { get; set; }

        /// <summary>
        /// SQLite skips this list and stores it through FieldString.
        /// </summary>
        [Ignore]
        [DataMember(Name = "fields")]
        public List<FieldTemplateItem> Fields { get; set; }

        /// <summary>
        /// The fields as JSON: the SQLite column of <see cref="Fields"/>.
        /// </summary>
        public string FieldString
        {
            // A null list serializes to the JSON text null, which the setter reads back as a null
            // list.
            get => JsonConvert.SerializeObject(Fields);
            set => Fields = value == null ? null : JsonConvert.DeserializeObject<List<FieldTemplateItem>>(value);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns the value of a field, or null when the record has no such field.
        /// </summary>
        public string ReadFieldInformation(string fieldName)
        {
            return FieldTemplateItem.Read(Fields, fieldName);
        }

        /// <summary>
        /// Returns the values of all fields by field name.
        /// </summary>
        public Dictionary<string, string> ReadFieldInformation()
        {
            // Grouping first keeps the first value of a repeated name, where ToDictionary on the
            // raw list would throw. A null Fields gives an empty dictionary.
            return Fields?.GroupBy(x => x.Name).ToDictionary(x => x.Key, x => x.First().Value) ?? new Dictionary<string, string>();
        }

        /// <summary>
        /// Sets the value of a field and marks it dirty, so that it is uploaded.
        /// </summary>
        /// <param name="value">The new value.</param>
        /// <param name="fieldName">The name of the field.</param>
        /// <param name="addIfMissing">Add the field when the record does not have it.</param>
        /// <returns>True when the field was set.</returns>
        public bool SetFieldInformation(string value, string fieldName, bool addIfMissing = false)
        {
            return FieldTemplateItem.Set(Fields, fieldName, value, addIfMissing);
        }
        #endregion
    }
}
