using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;

namespace FieldServiceApp.Helpers.Swagger.Model
{
    /// <summary>
    /// A record related to a parent record (journal, service call activity, configuration item of an incident), stored in SQLite.
    /// </summary>
    public class RelatedBusinessResponse
    {
        #region Properties
        /// <summary>
        /// "parentBusObRecId:busObRecId".
        /// </summary>
        [PrimaryKey]
        public string Id { get; set; }

        /// <summary>
        /// With the key "parentBusObRecId:busObRecId", the same child under two parents is stored
        /// as two rows, each holding its own parent ids.
        /// </summary>
        public string ParentBusObId { get; set; }
        public string ParentBusObPublicId { get; set; }
        public string ParentBusObRecId { get; set; }
        public string BusObId { get; set; }
        public string BusObPublicId { get; set; }
        public string BusObRecId { get; set; }

        /// <summary>
        /// SQLite skips this list; it is stored as JSON through FieldString.
        /// </summary>
        [Ignore]
        public List<FieldTemplateItem> Fields { get; set; }

        /// <summary>
        /// The fields as JSON: the SQLite column of <see cref="Fields"/>.
        /// </summary>
        public string FieldString
        {
            get => JsonConvert.SerializeObject(Fields);
            set => Fields = value == null ? null : JsonConvert.DeserializeObject<List<FieldTemplateItem>>(value);
        }
        #endregion

        /// <summary>
        /// Returns the value of a field, or null when the record has no such field.
        /// </summary>
        public string ReadFieldInformation(string fieldName)
        {
            return FieldTemplateItem.Read(Fields, fieldName);
        }
    }
}
