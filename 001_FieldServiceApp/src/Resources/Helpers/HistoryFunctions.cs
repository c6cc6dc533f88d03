/*
 * Static check over journal field rows that returns false for every list passed in.
 */
using System.Collections.Generic;

namespace FieldServiceApp.Resources.Helpers
{
    public static class HistoryFunctions
    {
        public static bool HasEditableFields(List<Dictionary<string, string>> jnlFieldDictionary)
        {
            return false;
        }
    }
}
