using System.Collections.Generic;
using System.Linq;
using FieldServiceApp.Helpers.Swagger.Model;

namespace FieldServiceApp.Helpers
{
    /// <summary>
    /// Reads and writes a field of a Lannevia field list by its name.
    /// </summary>
    public static class FieldItemEditor
    {
        /// <summary>
        /// Returns the first field with this name. Returns null when the list or the field is
        /// missing.
        /// </summary>
        public static string ReadFieldInformation(string fieldName, List<FieldTemplateItem> fields)
        {
            return fields?.FirstOrDefault(x => x.Name == fieldName)?.Value;
        }

        /// <summary>
        /// Sets the value of the field in place and marks it dirty, so that it is uploaded.
        /// </summary>
        public static List<FieldTemplateItem> SetFieldInformation(string fieldName, string value, List<FieldTemplateItem> fields)
        {
            // An unknown name or a null list leaves everything unchanged, without an error. The
            // same list is returned.
            var field = fields?.FirstOrDefault(x => x.Name == fieldName);
            if (field != null)
            {
                field.Value = value;
                field.Dirty = true;
            }
            return fields;
        }
    }
}
