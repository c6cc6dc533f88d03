/*
 * Four journal priority names in alphabetical order, kept in one shared, writable static list.
 */
using System.Collections.Generic;

namespace FieldServiceApp.Models.Journals
{
    public static class JournalPriority
    {
        public static List<string> List = new List<string>()
        {
            "High",
            "Normal",
            "Preferential",
            "Urgent"
        };
    }
}
