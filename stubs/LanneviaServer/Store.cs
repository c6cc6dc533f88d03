// Stands in for the Lannevia server's storage: business object definitions, records, links, users, teams, tokens, gallery and attachments, in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace LanneviaServer
{
    /// <summary>A business object definition (a group has members that share its fields).</summary>
    public class Bo
    {
        public string Id, Name, Display, PidField;
        public int NextPid;
        public Bo Group;
        public List<Bo> Members = new List<Bo>();
        public List<Fd> Fields = new List<Fd>();
        public List<Rel> Rels = new List<Rel>();
        public Dictionary<string, string> Defaults = new Dictionary<string, string>();
        public Bo Top => Group ?? this;
        public bool Holds(Rec r) => r.Bo == this || r.Bo.Group == this;
    }

    /// <summary>A field definition.</summary>
    public class Fd { public string Id, Name, Display, Type; }

    /// <summary>A relationship from a parent business object to its children.</summary>
    public class Rel { public string Id, Display; public Bo Target; }

    /// <summary>A stored record; values by field name, all strings.</summary>
    public class Rec
    {
        public Bo Bo;
        public string RecId, PublicId;
        public Dictionary<string, string> V = new Dictionary<string, string>();
        public string this[string name] => V.TryGetValue(name, out var v) ? v : "";
    }

    public class User { public string LoginId, Password; public Rec Rec; }
    public class Team { public string Id, Name, Type; public List<Rec> Members = new List<Rec>(); }
    public class Token { public string Access, Refresh, ClientId; public User User; public DateTime Issued, Expires; public bool Revoked; }
    public class Link { public Rel Rel; public Rec Parent, Child; }
    public class Attachment { public string Id, BusObId, RecId, FileName; public byte[] Data; }

    /// <summary>Everything the server knows, loaded from the seed file at start.</summary>
    public class Store
    {
        public CultureInfo Culture;
        public string ApiVersion;
        public TimeSpan TokenLifetime = TimeSpan.FromMinutes(20);
        public List<string> ClientIds = new List<string>();
        public List<Bo> Bos = new List<Bo>();
        public List<Rec> Recs = new List<Rec>();
        public List<Link> Links = new List<Link>();
        public List<User> Users = new List<User>();
        public List<Team> Teams = new List<Team>();
        public List<Token> Tokens = new List<Token>();
        public Dictionary<string, List<string>> Searches = new Dictionary<string, List<string>>();
        public Dictionary<string, byte[]> Gallery = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        public List<Attachment> Attachments = new List<Attachment>();
        private readonly Dictionary<string, string> _ids = new Dictionary<string, string>();

        /// <summary>A stable 42-hex-character id made from a seed name.</summary>
        public static string Hash(string s) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant()[..42];

        /// <summary>A new random 42-hex-character id.</summary>
        public static string NewId() => RandomNumberGenerator.GetHexString(42, true);

        public string Now => DateTime.Now.ToString(Culture);

        public Bo BoById(string id) => Bos.FirstOrDefault(b => string.Equals(b.Id, id, StringComparison.OrdinalIgnoreCase));

        public Bo BoByName(string name) => Bos.FirstOrDefault(b => string.Equals(b.Name, name, StringComparison.OrdinalIgnoreCase))
                                        ?? Bos.FirstOrDefault(b => string.Equals(b.Display, name, StringComparison.OrdinalIgnoreCase));

        public Rec RecById(string id) => Recs.FirstOrDefault(r => string.Equals(r.RecId, id, StringComparison.OrdinalIgnoreCase));

        /// <summary>Finds a field of a business object by id (plain or "BO:..,FI:..") or else by name.</summary>
        public static Fd Field(Bo bo, string id, string name = null)
        {
            if (!string.IsNullOrEmpty(id))
            {
                var i = id.IndexOf("FI:", StringComparison.OrdinalIgnoreCase);
                if (i >= 0) id = id[(i + 3)..];
                var f = bo.Fields.Concat(bo.Members.SelectMany(m => m.Fields)).FirstOrDefault(x => string.Equals(x.Id, id, StringComparison.OrdinalIgnoreCase));
                if (f != null) return f;
            }
            return name == null ? null : bo.Fields.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Creates a record with the template defaults, a new rec id and the next public id.</summary>
        public Rec Create(Bo bo, string recId = null)
        {
            var r = new Rec { Bo = bo, RecId = recId ?? NewId(), PublicId = (bo.Top.NextPid++).ToString(CultureInfo.InvariantCulture) };
            foreach (var f in bo.Fields) r.V[f.Name] = Default(bo, f.Name);
            r.V["RecID"] = r.RecId;
            r.V["CreatedDateTime"] = Now;
            if (bo.Top.PidField != null) r.V[bo.Top.PidField] = r.PublicId;
            Recs.Add(r);
            return r;
        }

        /// <summary>The template value of a field: the business object's default, "{id}" and "{display}" standing for its own id and display name.</summary>
        public static string Default(Bo bo, string field) =>
            (bo.Defaults.GetValueOrDefault(field) ?? bo.Top.Defaults.GetValueOrDefault(field) ?? "").Replace("{id}", bo.Id).Replace("{display}", bo.Display);

        /// <summary>Applies sent fields (by fieldId, else by name; unknown ones are ignored) and stamps the modification time.</summary>
        public void Apply(Rec r, JsonArray fields)
        {
            foreach (var f in fields ?? new JsonArray())
            {
                var fd = Field(r.Bo, Api.Str(f, "fieldId"), Api.Str(f, "name"));
                if (fd != null && fd.Name != "RecID") r.V[fd.Name] = Api.Str(f, "value") ?? "";
            }
            r.V["LastModifiedDateTime"] = Now;
        }

        /// <summary>Loads the seed file (or the embedded seed when path is null).</summary>
        public void Load(string path)
        {
            using var s = path == null ? typeof(Store).Assembly.GetManifestResourceStream("LanneviaServer.seed.json") : File.OpenRead(path);
            var seed = JsonNode.Parse(s);
            Culture = CultureInfo.GetCultureInfo(Api.Str(seed, "culture") ?? "en-US");
            ApiVersion = Api.Str(seed, "apiVersion");
            ClientIds = seed["clientIds"].AsArray().Select(x => (string)x).ToList();

            foreach (var o in seed["objects"].AsArray())
            {
                var bo = NewBo((string)o["name"], (string)o["display"], (string)o["fields"], null);
                bo.PidField = (string)o["pid"];
                bo.NextPid = (int?)o["pidStart"] ?? 1001;
                foreach (var d in o["defaults"]?.AsObject() ?? new JsonObject()) bo.Defaults[d.Key] = (string)d.Value;
                foreach (var m in o["members"]?.AsObject() ?? new JsonObject())
                {
                    var parts = ((string)m.Value).Split('|');
                    bo.Members.Add(NewBo(m.Key, parts[0], parts[1], bo));
                }
            }
            foreach (var o in seed["objects"].AsArray())
                foreach (var rel in o["rels"]?.AsObject() ?? new JsonObject())
                    BoByName((string)o["name"]).Rels.Add(new Rel { Id = Hash("rel:" + rel.Key), Display = rel.Key, Target = BoByName((string)rel.Value) });

            foreach (var t in seed["teams"].AsArray())
            {
                var team = new Team { Id = Hash("team:" + t["id"]), Name = (string)t["name"], Type = (string)t["type"] };
                _ids[(string)t["id"]] = team.Id;
                Teams.Add(team);
            }

            var records = seed["records"].AsObject();
            foreach (var table in records)
            {
                var head = table.Value.AsArray()[0].AsArray().Select(x => (string)x).ToList();
                var idCol = head.IndexOf("_id");
                if (idCol >= 0)
                    foreach (var row in table.Value.AsArray().Skip(1)) _ids[(string)row[idCol]] = Hash("rec:" + row[idCol]);
            }
            var parents = new List<(Rec child, string parent)>();
            foreach (var table in records)
            {
                var bo = BoByName(table.Key);
                var head = table.Value.AsArray()[0].AsArray().Select(x => (string)x).ToList();
                foreach (var row in table.Value.AsArray().Skip(1))
                {
                    var cells = row.AsArray().Select(x => (string)x).ToList();
                    string Cell(string col) => head.IndexOf(col) is var k && k >= 0 ? cells[k] : null;
                    var alias = Cell("_id");
                    var r = Create(Cell("_type") is string type ? BoByName(type) : bo, alias == null ? null : _ids[alias]);
                    for (var i = 0; i < head.Count; i++)
                        if (!head[i].StartsWith("_") && cells[i] != "") r.V[head[i]] = Resolve(cells[i]);
                    r.V["LastModifiedDateTime"] = r.V["CreatedDateTime"];
                    foreach (var p in (Cell("_parent") ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries)) parents.Add((r, p));
                }
            }
            foreach (var (child, parent) in parents)
            {
                var p = RecById(_ids[parent]);
                if (child.V.ContainsKey("ParentRecID")) child.V["ParentRecID"] = p.RecId;
                if (child.V.ContainsKey("ParentTypeID")) child.V["ParentTypeID"] = p.Bo.Id;
                Links.Add(new Link { Parent = p, Child = child, Rel = p.Bo.Top.Rels.First(x => x.Target == child.Bo || x.Target == child.Bo.Group) });
            }

            // further field values of seed records (e.g. the status time stamps of completed calls)
            foreach (var r in seed["values"]?.AsObject() ?? new JsonObject())
                foreach (var f in r.Value.AsObject()) RecById(_ids[r.Key]).V[f.Key] = Resolve((string)f.Value);
            // customers enough to page through: every first name with every last name
            if (seed["customers"] is JsonObject c)
            {
                var departments = c["departments"].AsArray().Select(x => (string)x).ToList();
                foreach (var first in c["firstNames"].AsArray().Select(x => (string)x))
                    foreach (var last in c["lastNames"].AsArray().Select(x => (string)x))
                    {
                        var r = Create(BoByName((string)c["type"]));
                        var n = r.Bo.Top.NextPid;
                        r.V["FirstName"] = first;
                        r.V["LastName"] = last;
                        r.V["FullName"] = first + " " + last;
                        r.V["Email"] = (first + "." + last + "@" + c["domain"]).ToLowerInvariant();
                        r.V["Phone"] = "+27 11 555 " + (4000 + n % 1000).ToString(CultureInfo.InvariantCulture);
                        r.V["Department"] = departments[(first.Length + last.Length) % departments.Count];
                        r.V["Company"] = (string)c["company"];
                        r.V["LastModifiedDateTime"] = r.V["CreatedDateTime"];
                    }
            }

            foreach (var u in seed["users"].AsArray())
                Users.Add(new User { LoginId = (string)u["loginId"], Password = (string)u["password"], Rec = RecById(_ids[(string)u["record"]]) });
            foreach (var t in seed["teams"].AsArray())
                Teams.First(x => x.Id == _ids[(string)t["id"]]).Members.AddRange(t["members"].AsArray().Select(m => RecById(_ids[(string)m])));
            foreach (var sr in seed["searches"].AsObject())
                Searches[BoByName(sr.Key).Id] = sr.Value.AsArray().Select(x => (string)x).ToList();
            foreach (var g in seed["gallery"].AsObject())
                Gallery[g.Key] = Convert.FromBase64String((string)g.Value);
        }

        private Bo NewBo(string name, string display, string fields, Bo group)
        {
            var bo = new Bo { Id = Hash("bo:" + name), Name = name, Display = display ?? name, Group = group };
            _ids[name] = bo.Id;
            if (group != null) bo.Fields.AddRange(group.Fields);
            var names = (fields ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).ToList();
            if (group == null) names.InsertRange(0, new[] { "RecID", "CreatedDateTime:D", "LastModifiedDateTime:D" });
            foreach (var n in names)
            {
                var p = n.Split(':');
                bo.Fields.Add(new Fd
                {
                    Id = Hash("field:" + name + "." + p[0]),
                    Name = p[0],
                    Display = Regex.Replace(p[0], "(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " ").Replace("_", " "),
                    Type = p.Length == 1 ? "Text" : p[1] == "D" ? "DateTime" : p[1] == "N" ? "Number" : "Logical"
                });
            }
            Bos.Add(bo);
            return bo;
        }

        /// <summary>Seed values: "#alias" is an id, "@-3 08:30" a date relative to today (culture format, or "|format").</summary>
        private string Resolve(string s)
        {
            if (s.StartsWith("#")) return _ids[s[1..]];
            if (!s.StartsWith("@")) return s;
            var parts = s[1..].Split('|');
            var dt = parts[0].Split(' ');
            var d = DateTime.Today.AddDays(int.Parse(dt[0], CultureInfo.InvariantCulture));
            if (dt.Length > 1) d += TimeSpan.Parse(dt[1], CultureInfo.InvariantCulture);
            return parts.Length > 1 ? d.ToString(parts[1], CultureInfo.InvariantCulture) : d.ToString(Culture);
        }
    }
}
