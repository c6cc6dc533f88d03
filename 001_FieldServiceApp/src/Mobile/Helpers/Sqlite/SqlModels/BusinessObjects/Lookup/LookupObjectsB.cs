namespace FieldServiceApp.Helpers.Sqlite.SqlModels.BusinessObjects.Lookup
{
    /// <summary>
    /// Reasons to pend an incident (IncidentDetailsPending)
    /// </summary>
    [Newtonsoft.Json.JsonObject]
    public class IncidentPendingReason : LanneviaBusinessObject
    {
        [SQLite.MaxLength(255)]
        [Newtonsoft.Json.JsonProperty]
        public string PendingReason { get; set; }
    }

    /// <summary>
    /// Incident statuses; the open ones select the incidents to download
    /// </summary>
    [Newtonsoft.Json.JsonObject]
    public class IncidentStatus : LanneviaBusinessObject
    {
        [SQLite.MaxLength(50)]
        [Newtonsoft.Json.JsonProperty]
        public string Status { get; set; }
    }

    /// <summary>
    /// Types of the attachments (photos) added to an incident
    /// </summary>
    [Newtonsoft.Json.JsonObject]
    public class AttachmentType : LanneviaBusinessObject
    {
        [SQLite.MaxLength(50)]
        [Newtonsoft.Json.JsonProperty]
        public string Type { get; set; }
    }
}
