using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace FieldServiceApp.Helpers.Swagger.Model
{
    /// <summary>
    /// A field of a Lannevia business object with its value.
    /// </summary>
    [DataContract]
    public class FieldTemplateItem
    {
        #region Properties
        /// <summary>
        /// Whether the value was changed and has to be uploaded.
        /// </summary>
        [DataMember(Name = "dirty")]
        public bool? Dirty { get; set; }

        [DataMember(Name = "displayName")]
        public string DisplayName { get; set; }

        [DataMember(Name = "fieldId")]
        public string FieldId { get; set; }

        [DataMember(Name = "html")]
        public string Html { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "value")]
        public string Value { get; set; }
        #endregion

        #region Field list helpers
        /// <summary>
        /// Returns the value of the named field of a field list, or null.
        /// </summary>
        internal static string Read(List<FieldTemplateItem> fields, string fieldName)
        {
            // Names are compared case-sensitively and the first match wins. A null list, no match,
            // or a matching field with a null value all give null.
            return fields?.FirstOrDefault(x => x.Name == fieldName)?.Value;
        }

        /// <summary>
        /// Sets the value of the named field of a field list and marks it dirty.
        /// </summary>
        /// <param name="addIfMissing">Add the field to the list when the list does not have it.</param>
        /// <returns>True when the field was set.</returns>
        internal static bool Set(List<FieldTemplateItem> fields, string fieldName, string value, bool addIfMissing)
        {
            var field = fields?.FirstOrDefault(x => x.Name == fieldName);
            if (field == null)
            {
                // A null list cannot take a new field, so the call returns false even with
                // addIfMissing.
                if (!addIfMissing || fields == null)
                    return false;
                // A field added here has no FieldId; its display name is its name.
                fields.Add(field = new FieldTemplateItem { Name = fieldName, DisplayName = fieldName });
            }

            field.Value = value;
            // The field is marked dirty even when the new value equals the old one.
            field.Dirty = true;
            return true;
        }
        #endregion
    }
}
