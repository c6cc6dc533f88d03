/*
 * A field list comes either from a record or on its own. UpdateOnlyFields sets Dirty to false on
 * each field in place and returns that same list; an empty list comes back unchanged.
 */
using System.Collections.Generic;
using FieldServiceApp.Helpers.Swagger.Model;

namespace FieldServiceApp.Helpers
{
    /// <summary>
    /// Clears the dirty flags of a record after it has been uploaded, for its local copy.
    /// </summary>
    public class ReadResponseReset
    {
        private readonly ReadResponse _readResponse;
        private readonly List<FieldTemplateItem> _fields;

        public ReadResponseReset(ReadResponse readResponse)
        {
            _readResponse = readResponse;
            _fields = readResponse.Fields;
        }

        public ReadResponseReset(List<FieldTemplateItem> fields)
        {
            _fields = fields;
        }

        /// <summary>
        /// Needs the ReadResponse constructor, because the list-only constructor leaves
        /// _readResponse unset. Fields is given back the same list it already held.
        /// </summary>
        public ReadResponse UpdateFields()
        {
            _readResponse.Fields = UpdateOnlyFields();
            return _readResponse;
        }

        public List<FieldTemplateItem> UpdateOnlyFields()
        {
            foreach (var field in _fields)
                field.Dirty = false;
            return _fields;
        }
    }
}
