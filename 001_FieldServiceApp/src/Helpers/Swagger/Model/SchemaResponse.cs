using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using SQLite;

namespace FieldServiceApp.Helpers.Swagger.Model
{
    /// <summary>
    /// The schema of a Lannevia business object: its fields and relationships. Also the SQLite table of the downloaded schemas.
    /// </summary>
    [DataContract]
    public class SchemaResponse
    {
        #region Properties
        /// <summary>
        /// There is one stored schema per business object id.
        /// </summary>
        [PrimaryKey]
        [DataMember(Name = "busObId")]
        public string BusObId { get; set; }

        /// <summary>
        /// The field id of the record id field (RecID).
        /// </summary>
        [DataMember(Name = "firstRecIdField")]
        public string FirstRecIdField { get; set; }

        /// <summary>
        /// SQLite skips both lists; FieldDefinitionString and RelationshipString store them as JSON
        /// columns. Adding a property to FieldDefinition or Relationship therefore changes the
        /// stored JSON.
        /// </summary>
        [Ignore]
        [DataMember(Name = "fieldDefinitions")]
        public List<FieldDefinition> FieldDefinitions { get; set; }

        [Ignore]
        [DataMember(Name = "relationships")]
        public List<Relationship> Relationships { get; set; }

        /// <summary>
        /// The field definitions as JSON: the SQLite column of <see cref="FieldDefinitions"/>.
        /// </summary>
        public string FieldDefinitionString
        {
            // Json.NET honours the DataMember names, so the stored JSON uses the API names
            // (fieldId, name) and reads back the same way.
            get => JsonConvert.SerializeObject(FieldDefinitions);
            set => FieldDefinitions = value == null ? null : JsonConvert.DeserializeObject<List<FieldDefinition>>(value);
        }

        /// <summary>
        /// The relationships as JSON: the SQLite column of <see cref="Relationships"/>.
        /// </summary>
        public string RelationshipString
        {
            get => JsonConvert.SerializeObject(Relationships);
            set => Relationships = value == null ? null : JsonConvert.DeserializeObject<List<Relationship>>(value);
        }
        #endregion
    }

    /// <summary>
    /// A field of a business object schema.
    /// </summary>
    [DataContract]
    public class FieldDefinition
    {
        [DataMember(Name = "fieldId")]
        public string FieldId { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }
    }

    /// <summary>
    /// A relationship of a business object schema to another business object.
    /// </summary>
    [DataContract]
    public class Relationship
    {
        [DataMember(Name = "relationshipId")]
        public string RelationshipId { get; set; }

        [DataMember(Name = "displayName")]
        public string DisplayName { get; set; }
    }
}
