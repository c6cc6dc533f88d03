/*
 * Declares one row of a timesheet table stored through SQLite and Json.NET. A row holds the day,
 * the start and end times, an item name, notes, the linked call's id and customer, the employee
 * number, a status and the last change time. It overrides no LanneviaBusinessObject member, so
 * table and mapping work come from the base class.
 */
using System;
using SQLite;

namespace FieldServiceApp.Helpers.Sqlite.SqlModels.BusinessObjects.Major
{
    /// <summary>
    /// Time sheet entry of the active user: leave, training or service call time
    /// </summary>
    [Newtonsoft.Json.JsonObject]
    public class AutomatedTimesheet : LanneviaBusinessObject
    {
        [Newtonsoft.Json.JsonProperty]
        public DateTime Date { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public DateTime StartTime { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public DateTime EndTime { get; set; }

        [MaxLength(50)]
        [Newtonsoft.Json.JsonProperty]
        public string ItemName { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public string Notes { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public int CallID { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public string CustomerName { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public string EmployeeNr { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public string Status { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public DateTime LastModDateTime { get; set; }
    }
}
