/*
 * Describes lookup tables that the app keeps in SQLite and lists them so they can be handled in
 * bulk. LookupObjects.AllLookupObjects hands out one new instance of each lookup type, so a caller
 * can loop over them and call the LanneviaBusinessObject members each class overrides. Where a
 * class overrides them, Initialize creates its table, DropTable removes it, DeleteAllItems empties
 * it through SqlBusinessObject, and CreateSqlModel turns a Swagger ReadResponse into a row.
 * CreateSqlModel copies the three BusOb identifiers and reads each mapped field by name. All table
 * work runs on the shared connection of SqlDbBase.Instance.
 */
using System.Collections.Generic;
using System.Linq;

namespace FieldServiceApp.Helpers.Sqlite.SqlModels.BusinessObjects.Lookup
{
    public static class LookupObjects
    {
        /// <summary>
        /// Each read builds a new list of new instances, so callers may change it freely. Loops
        /// over it visit the types in the order written here, with the incident pending reasons and
        /// statuses first.
        /// </summary>
        public static List<LanneviaBusinessObject> AllLookupObjects
        {
            get
            {
                return new List<LanneviaBusinessObject>()
            {
                new IncidentPendingReason(),
                new IncidentStatus(),

                new QuickJournals(),
                new AttachmentType(),
                new ResolutionCodes01(),
                new ResolutionCode02(),
                new ResolutionCode03(),
                new ResolutionCode04(),
                new ResolutionCode05(),
                new TimeEvents()
            };
            }
        }
    }

    /// <summary>
    /// A row pairs a QuickJournal text, whose column is sized to 25 characters, with a Note sized
    /// to 500. GetQuickJournal finds a row by that text.
    /// </summary>
    [Newtonsoft.Json.JsonObject]
    public class QuickJournals : LanneviaBusinessObject
    {
        [SQLite.MaxLength(25)]
        [Newtonsoft.Json.JsonProperty]
        public string QuickJournal { get; set; }

        [SQLite.MaxLength(500)]
        [Newtonsoft.Json.JsonProperty]
        public string Note { get; set; }

        /// <summary>
        /// Both SQLite and Json.NET ignore this property, so it adds no column and no JSON member.
        /// It yields the singular "QuickJournal" rather than the class name.
        /// </summary>
        [SQLite.Ignore]
        [Newtonsoft.Json.JsonIgnore]
        public override string Name => "QuickJournal";

        public override void DropTable()
        {
            Sqlite.SqlClasses.SqlDbBase.Instance.DatabaseConnection.DropTable<QuickJournals>();
        }

        /// <summary>
        /// A null response gives null instead of a row. The names passed to ReadFieldInformation
        /// must match the field names the server returns for this type.
        /// </summary>
        public override LanneviaBusinessObject CreateSqlModel(Swagger.Model.ReadResponse readResponse)
        {
            if (readResponse == null)
                return null;
            return new QuickJournals
            {
                BusObId = readResponse.BusObId,
                BusObPublicId = readResponse.BusObPublicId,
                BusObRecId = readResponse.BusObRecId,
                QuickJournal = readResponse.ReadFieldInformation("QuickJournal"),
                Note = readResponse.ReadFieldInformation("Note"),
            };
        }
        /// <summary>
        /// Returns null when no row has that exact text. SingleOrDefault throws
        /// InvalidOperationException when more than one row matches, so the QuickJournal texts must
        /// be unique. The method is an instance method, so an instance is needed just to call it.
        /// </summary>
        public QuickJournals GetQuickJournal(string selectedItem)
        {
            return Sqlite.SqlClasses.SqlDbBase.Instance.DatabaseConnection.Table<QuickJournals>().SingleOrDefault(x => x.QuickJournal == selectedItem);
        }

        /// <summary>
        /// CreateTable builds the columns from the public, non-ignored properties and their
        /// MaxLength attributes. When the table already exists, SQLite-net adds any missing columns
        /// and reports Migrated instead of Created.
        /// </summary>
        public override SQLite.CreateTableResult Initialize()
        {
            return Sqlite.SqlClasses.SqlDbBase.Instance.DatabaseConnection.CreateTable<QuickJournals>();
        }

        /// <summary>
        /// Each call creates a new SqlBusinessObject. The returned int is whatever its generic
        /// DeleteAllItems reports for this table.
        /// </summary>
        public override int DeleteAllItems()
        {
            return new Sqlite.SqlClasses.SqlBusinessObject().DeleteAllItems<QuickJournals>();
        }
    }

    /// <summary>
    /// This is one of five parallel resolution code lists. Each list has its own table holding a
    /// single ResolutionCode text column sized to 255 characters, plus the base members.
    /// </summary>
    [Newtonsoft.Json.JsonObject]
    public class ResolutionCodes01 : LanneviaBusinessObject
    {
        [SQLite.MaxLength(255)]
        [Newtonsoft.Json.JsonProperty]
        public string ResolutionCode { get; set; }

        public override void DropTable()
        {
            Sqlite.SqlClasses.SqlDbBase.Instance.DatabaseConnection.DropTable<ResolutionCodes01>();
        }

        /// <summary>
        /// A null response gives null. Otherwise the three BusOb identifiers and the one
        /// ResolutionCode field are copied into a new row.
        /// </summary>
        public override LanneviaBusinessObject CreateSqlModel(Swagger.Model.ReadResponse readResponse)
        {
            if (readResponse == null)
                return null;
            return new ResolutionCodes01
            {
                BusObId = readResponse.BusObId,
                BusObPublicId = readResponse.BusObPublicId,
                BusObRecId = readResponse.BusObRecId,
                ResolutionCode = readResponse.ReadFieldInformation("ResolutionCode")
            };
        }

        public override SQLite.CreateTableResult Initialize()
        {
            return Sqlite.SqlClasses.SqlDbBase.Instance.DatabaseConnection.CreateTable<ResolutionCodes01>();
        }

        public override int DeleteAllItems()
        {
            return new Sqlite.SqlClasses.SqlBusinessObject().DeleteAllItems<ResolutionCodes01>();
        }
    }

    /// <summary>
    /// Same shape and mapping as ResolutionCodes01, but kept in its own table.
    /// </summary>
    [Newtonsoft.Json.JsonObject]
    public class ResolutionCode02 : LanneviaBusinessObject
    {
        [SQLite.MaxLength(255)]
        [Newtonsoft.Json.JsonProperty]
        public string ResolutionCode { get; set; }


        public override void DropTable()
        {
            Sqlite.SqlClasses.SqlDbBase.Instance.DatabaseConnection.DropTable<ResolutionCode02>();
        }

        public override LanneviaBusinessObject CreateSqlModel(Swagger.Model.ReadResponse readResponse)
        {
            if (readResponse == null)
                return null;
            return new ResolutionCode02
            {
                BusObId = readResponse.BusObId,
                BusObPublicId = readResponse.BusObPublicId,
                BusObRecId = readResponse.BusObRecId,
                ResolutionCode = readResponse.ReadFieldInformation("ResolutionCode")
            };
        }

        public override SQLite.CreateTableResult Initialize()
        {
            return Sqlite.SqlClasses.SqlDbBase.Instance.DatabaseConnection.CreateTable<ResolutionCode02>();
        }
    }

    /// <summary>
    /// Same shape and mapping as ResolutionCodes01, but kept in its own table.
    /// </summary>
    [Newtonsoft.Json.JsonObject]
    public class ResolutionCode03 : LanneviaBusinessObject
    {
        [SQLite.MaxLength(255)]
        [Newtonsoft.Json.JsonProperty]
        public string ResolutionCode { get; set; }

        public override void DropTable()
        {
            Sqlite.SqlClasses.SqlDbBase.Instance.DatabaseConnection.DropTable<ResolutionCode03>();
        }

        public override LanneviaBusinessObject CreateSqlModel(Swagger.Model.ReadResponse readResponse)
        {
            if (readResponse == null)
                return null;
            return new ResolutionCode03
            {
                BusObId = readResponse.BusObId,
                BusObPublicId = readResponse.BusObPublicId,
                BusObRecId = readResponse.BusObRecId,
                ResolutionCode = readResponse.ReadFieldInformation("ResolutionCode")
            };
        }

        public override SQLite.CreateTableResult Initialize()
        {
            return Sqlite.SqlClasses.SqlDbBase.Instance.DatabaseConnection.CreateTable<ResolutionCode03>();
        }
        
        public override int DeleteAllItems()
        {
            return new Sqlite.SqlClasses.SqlBusinessObject().DeleteAllItems<ResolutionCode03>();
        }
    }

    /// <summary>
    /// Same shape and mapping as ResolutionCodes01, but kept in its own table.
    /// </summary>
    [Newtonsoft.Json.JsonObject]
    public class ResolutionCode04 : LanneviaBusinessObject
    {
        [SQLite.MaxLength(255)]
        [Newtonsoft.Json.JsonProperty]
        public string ResolutionCode { get; set; }

        public override void DropTable()
        {
            Sqlite.SqlClasses.SqlDbBase.Instance.DatabaseConnection.DropTable<ResolutionCode04>();
        }

        public override LanneviaBusinessObject CreateSqlModel(Swagger.Model.ReadResponse readResponse)
        {
            if (readResponse == null)
                return null;
            return new ResolutionCode04
            {
                BusObId = readResponse.BusObId,
                BusObPublicId = readResponse.BusObPublicId,
                BusObRecId = readResponse.BusObRecId,
                ResolutionCode = readResponse.ReadFieldInformation("ResolutionCode")
            };
        }

        public override SQLite.CreateTableResult Initialize()
        {
            return Sqlite.SqlClasses.SqlDbBase.Instance.DatabaseConnection.CreateTable<ResolutionCode04>();
        }
    }

    /// <summary>
    /// Same shape and mapping as ResolutionCodes01, but kept in its own table.
    /// </summary>
    [Newtonsoft.Json.JsonObject]
    public class ResolutionCode05 : LanneviaBusinessObject
    {
        [SQLite.MaxLength(255)]
        [Newtonsoft.Json.JsonProperty]
        public string ResolutionCode { get; set; }

        public override void DropTable()
        {
            Sqlite.SqlClasses.SqlDbBase.Instance.DatabaseConnection.DropTable<ResolutionCode05>();
        }

        public override LanneviaBusinessObject CreateSqlModel(Swagger.Model.ReadResponse readResponse)
        {
            if (readResponse == null)
                return null;
            return new ResolutionCode05
            {
                BusObId = readResponse.BusObId,
                BusObPublicId = readResponse.BusObPublicId,
                BusObRecId = readResponse.BusObRecId,
                ResolutionCode = readResponse.ReadFieldInformation("ResolutionCode")
            };
        }

        public override SQLite.CreateTableResult Initialize()
        {
            return Sqlite.SqlClasses.SqlDbBase.Instance.DatabaseConnection.CreateTable<ResolutionCode05>();
        }
    }

    /// <summary>
    /// A row holds start and end event texts, a description, a numeric EventCode, a
    /// TimesheetEventName and two flags. Its string columns are sized to 50 characters.
    /// </summary>
    [Newtonsoft.Json.JsonObject]
    public class TimeEvents : LanneviaBusinessObject
    {
        [Newtonsoft.Json.JsonProperty]
        [SQLite.MaxLength(50)]
        public string StartEvent { get; set; }

        [Newtonsoft.Json.JsonProperty]
        [SQLite.MaxLength(50)]
        public string EndEvent { get; set; }

        [Newtonsoft.Json.JsonProperty]
        [SQLite.MaxLength(50)]
        public string EventDescription { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public int EventCode { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public bool IsAnytime { get; set; }

        [Newtonsoft.Json.JsonProperty]
        [SQLite.MaxLength(50)]
        public string TimesheetEventName { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public bool IsVisible { get; set; }

        public override void DropTable()
        {
            Sqlite.SqlClasses.SqlDbBase.Instance.DatabaseConnection.DropTable<TimeEvents>();
        }

        public override LanneviaBusinessObject CreateSqlModel(Swagger.Model.ReadResponse readResponse)
        {
            if (readResponse == null)
                return null;

            // EventCode is 0 for an empty field or for text that int.TryParse rejects, so "12"
            // gives 12 and "12a" gives 0. IsAnytime is true only for text that bool.TryParse reads
            // as true, such as "True" or "true"; "1" and "yes" give false. IsVisible is false for
            // an empty field; otherwise Convert.ToBoolean decides, which accepts "true" and
            // "false" in any case and throws FormatException on other text. Each field is read
            // twice, once for the empty check and once to parse.
            return new TimeEvents
            {
                BusObId = readResponse.BusObId,
                BusObPublicId = readResponse.BusObPublicId,
                BusObRecId = readResponse.BusObRecId,
                StartEvent = readResponse.ReadFieldInformation("StartEvent"),
                EndEvent = readResponse.ReadFieldInformation("EndEvent"),
                EventDescription = readResponse.ReadFieldInformation("EventDescription"),
                EventCode = string.IsNullOrEmpty(readResponse.ReadFieldInformation("EventCode")) ? 0 :
                    int.TryParse(readResponse.ReadFieldInformation("EventCode"), out var id) ? id : 0,
                IsAnytime = !string.IsNullOrEmpty(readResponse.ReadFieldInformation("IsAnytime")) && (bool.TryParse(readResponse.ReadFieldInformation("IsAnytime"), out var anyTime) && anyTime),
                TimesheetEventName = readResponse.ReadFieldInformation("TimesheetEventName"),
                IsVisible = !string.IsNullOrEmpty(readResponse.ReadFieldInformation("IsVisible")) && (System.Convert.ToBoolean(readResponse.ReadFieldInformation("IsVisible")))
            };
        }

        public override SQLite.CreateTableResult Initialize()
        {
            return Sqlite.SqlClasses.SqlDbBase.Instance.DatabaseConnection.CreateTable<TimeEvents>();
        }

        public override int DeleteAllItems()
        {
            return new Sqlite.SqlClasses.SqlBusinessObject().DeleteAllItems<TimeEvents>();
        }
    }

    /// <summary>
    /// Reasons to pend an incident (IncidentDetailsPending)
    /// </summary>
    [Newtonsoft.Json.JsonObject]
    public class IncidentPendingReason : LanneviaBusinessObject
    {
        /// <summary>
        /// Besides the base members, this class declares only the PendingReason column, sized to
        /// 255. It overrides no table or mapping member, so that work falls to
        /// LanneviaBusinessObject.
        /// </summary>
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
        /// <summary>
        /// It declares only the Status column, sized to 50, and overrides no table or mapping
        /// member.
        /// </summary>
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
        /// <summary>
        /// It declares only the Type column, sized to 50, and overrides no table or mapping member.
        /// </summary>
        [SQLite.MaxLength(50)]
        [Newtonsoft.Json.JsonProperty]
        public string Type { get; set; }
    }
}
