// Stands in for the Lannevia REST API: token, service, business object, search, user, team and gallery routes, computed from the Store.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace LanneviaServer
{
    public static class Api
    {
        private const StringComparison Ic = StringComparison.OrdinalIgnoreCase;

        #region JSON helpers

        /// <summary>A member of a JSON object, matched case-insensitively.</summary>
        public static JsonNode Get(JsonNode n, string key) =>
            n is JsonObject o ? (o.TryGetPropertyValue(key, out var v) ? v : o.FirstOrDefault(p => string.Equals(p.Key, key, Ic)).Value) : null;

        public static string Str(JsonNode n, string key) => Get(n, key) is JsonValue v ? v.ToString() : null;

        private static JsonArray Arr(JsonNode n, string key) => Get(n, key) as JsonArray ?? new JsonArray();

        private static int Int(JsonNode n, string key, int fallback) => int.TryParse(Str(n, key), out var i) ? i : fallback;

        private static async Task<JsonNode> Body(HttpContext c) => await JsonNode.ParseAsync(c.Request.Body);

        private static IResult Err(int status, string message) =>
            Results.Json(new { errorCode = status == 404 ? "RECORDNOTFOUND" : "BADREQUEST", errorMessage = message, hasError = true }, statusCode: status);

        private static object Item(Fd f, string value) => new { dirty = false, displayName = f.Display, fieldId = f.Id, html = (string)null, name = f.Name, value };

        private static object Read(Rec r, IEnumerable<Fd> only = null) => new
        {
            busObId = r.Bo.Id, busObPublicId = r.PublicId, busObRecId = r.RecId,
            fields = (only ?? r.Bo.Fields).Select(f => Item(f, r[f.Name])).ToList(), hasError = false
        };

        private static object Saved(Rec r) => new { busObPublicId = r.PublicId, busObRecId = r.RecId, hasError = false, errorCode = (string)null, errorMessage = (string)null };

        private static object Summary(Bo b) => new { busObId = b.Id, name = b.Name, displayName = b.Display, group = b.Members.Count > 0, groupSummaries = b.Members.Select(Summary).ToList() };

        #endregion

        #region Filters

        /// <summary>Compares two field values: dates as dates, numbers as numbers, text case-insensitively; null when they don't parse.</summary>
        private static int? Cmp(Store s, Fd f, string a, string b)
        {
            if (f.Type == "DateTime")
                return DateTime.TryParse(a, s.Culture, DateTimeStyles.None, out var x) && DateTime.TryParse(b, s.Culture, DateTimeStyles.None, out var y) ? x.CompareTo(y) : null;
            if (f.Type == "Number")
                return double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out var p) && double.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out var q) ? p.CompareTo(q) : null;
            return string.Compare(a, b, Ic);
        }

        private static bool Match(Store s, Rec r, Fd f, string op, string v)
        {
            var a = r[f.Name];
            v ??= "";
            return op switch
            {
                "eq" => Cmp(s, f, a, v) == 0 || string.Equals(a, v, Ic),
                "gt" => Cmp(s, f, a, v) > 0,
                "lt" => Cmp(s, f, a, v) < 0,
                "contains" => a.Contains(v, Ic),
                _ => a.StartsWith(v, Ic)
            };
        }

        private static IResult Page(IEnumerable<Rec> rows, int first, int size, Func<Rec, object> read) =>
            Results.Json(new
            {
                totalRows = rows.Count(),
                businessObjects = rows.Skip(Math.Max(first, 0)).Take(size > 0 ? size : int.MaxValue).Select(read).ToList(),
                hasError = false
            });

        /// <summary>Ad-hoc search: same-field filters ORed, different fields ANDed; sorted, paged, chosen fields.</summary>
        private static IResult Search(Store s, JsonNode b)
        {
            var bo = s.BoById(Str(b, "busObId"));
            if (bo == null) return Err(404, "Business object not found");
            var filters = new List<(Fd f, string op, string v)>();
            foreach (var f in Arr(b, "filters"))
            {
                var fd = Store.Field(bo, Str(f, "fieldId"));
                var op = Str(f, "operator")?.ToLowerInvariant();
                if (fd == null || !new[] { "eq", "gt", "lt", "contains", "startswith" }.Contains(op)) return Err(400, "Unknown field or operator in filter");
                filters.Add((fd, op, Str(f, "value")));
            }
            var rows = s.Recs.Where(r => bo.Holds(r) && filters.GroupBy(x => x.f).All(g => g.Any(x => Match(s, r, x.f, x.op, x.v))));
            foreach (var so in Arr(b, "sorting").Reverse())
            {
                var fd = Store.Field(bo, Str(so, "fieldId"));
                if (fd == null) return Err(400, "Unknown sort field");
                var cmp = Comparer<string>.Create((x, y) => Cmp(s, fd, x, y) ?? string.Compare(x, y, Ic));
                rows = Str(so, "sortDirection") is "-1" or "Descending" ? rows.OrderByDescending(r => r[fd.Name], cmp) : rows.OrderBy(r => r[fd.Name], cmp);
            }
            var ids = Arr(b, "fields").Select(x => x?.ToString()).Where(x => x != null).ToList();
            var size = Int(b, "pageSize", 0);
            return Page(rows.ToList(), (Int(b, "pageNumber", 1) - 1) * size, size,
                r => Read(r, ids.Count > 0 ? r.Bo.Fields.Where(f => ids.Any(i => Store.Field(r.Bo, i) == f)) : null));
        }

        #endregion

        /// <summary>Maps every route of the client onto the store.</summary>
        public static void Map(WebApplication app, Store s)
        {
            #region Token and service

            app.MapPost("/token", async (HttpContext c) =>
            {
                var form = await c.Request.ReadFormAsync();
                string client = form["client_id"], grant = form["grant_type"];
                User user = null;
                if (!s.ClientIds.Contains(client))
                    return Results.Json(new { error = "invalid_client", error_description = "The client_id is not known." }, statusCode: 400);
                if (grant == "password")
                    user = s.Users.FirstOrDefault(u => string.Equals(u.LoginId, form["username"], Ic) && u.Password == form["password"]);
                else if (grant == "refresh_token" && s.Tokens.FirstOrDefault(t => t.Refresh == form["refresh_token"] && !t.Revoked) is Token old)
                {
                    old.Revoked = true;
                    user = old.User;
                }
                if (user == null)
                    return Results.Json(new { error = "invalid_grant", error_description = grant == "password" ? "The user name or password is incorrect." : "The refresh token is not valid." }, statusCode: 400);
                var token = new Token { Access = Store.NewId() + Store.NewId(), Refresh = Store.NewId(), ClientId = client, User = user, Issued = DateTime.UtcNow };
                token.Expires = token.Issued + s.TokenLifetime;
                s.Tokens.Add(token);
                return Results.Json(new Dictionary<string, object>
                {
                    ["access_token"] = token.Access, ["token_type"] = "bearer", ["expires_in"] = (int)s.TokenLifetime.TotalSeconds,
                    ["refresh_token"] = token.Refresh, ["as:client_id"] = client, ["username"] = user.LoginId,
                    [".issued"] = token.Issued.ToString("r"), [".expires"] = token.Expires.ToString("r")
                });
            });

            app.MapDelete("/api/V1/logout", (HttpContext c) =>
            {
                ((Token)c.Items["token"]).Revoked = true;
                return Results.Ok();
            });

            app.MapGet("/api/V1/serviceinfo", () =>
                Results.Json(new { apiVersion = s.ApiVersion, csmCulture = s.Culture.Name, csmVersion = s.ApiVersion, systemDateTime = s.Now }));

            #endregion

            #region Business objects

            app.MapGet("/api/V1/getbusinessobjectsummary/busobname/{busobname}", (string busobname) =>
                Results.Json(s.BoByName(busobname) is Bo b ? new[] { Summary(b) } : Array.Empty<object>()));

            app.MapGet("/api/V1/getbusinessobjectschema/busobid/{busobid}", (string busobid) =>
                s.BoById(busobid) is not Bo b ? Err(404, "Business object not found") : Results.Json(new
                {
                    busObId = b.Id, name = b.Name, displayName = b.Display,
                    firstRecIdField = b.Fields.First(f => f.Name == "RecID").Id,
                    fieldDefinitions = b.Fields.Select(f => new { fieldId = f.Id, name = f.Name, displayName = f.Display, type = f.Type }).ToList(),
                    relationships = b.Top.Rels.Select(r => new { relationshipId = r.Id, displayName = r.Display, target = r.Target.Id, cardinality = "Many" }).ToList(),
                    hasError = false
                }));

            app.MapPost("/api/V1/getbusinessobjecttemplate", async Task<IResult> (HttpContext c) =>
                s.BoById(Str(await Body(c), "busObId")) is not Bo b ? Err(404, "Business object not found") : Results.Json(new
                {
                    fields = b.Fields.Select(f => Item(f, Store.Default(b, f.Name))).ToList(),
                    hasError = false
                }));

            app.MapGet("/api/V1/getbusinessobject/busobid/{busobid}/busobrecid/{busobrecid}", (string busobid, string busobrecid) =>
                s.BoById(busobid) is Bo b && s.RecById(busobrecid) is Rec r && b.Holds(r) ? Results.Json(Read(r)) : Err(404, "Record not found"));

            app.MapPost("/api/V1/savebusinessobject", async (HttpContext c) =>
            {
                var b = await Body(c);
                var bo = s.BoById(Str(b, "busObId"));
                if (bo == null) return Err(404, "Business object not found");
                var id = Str(b, "busObRecId");
                var r = string.IsNullOrEmpty(id) ? s.Create(bo) : s.RecById(id);
                if (r == null || !bo.Holds(r)) return Err(404, "Record not found");
                s.Apply(r, Arr(b, "fields"));
                return Results.Json(Saved(r));
            });

            app.MapPost("/api/V1/saverelatedbusinessobject", async (HttpContext c) =>
            {
                var b = await Body(c);
                var parent = s.RecById(Str(b, "parentBusObRecId"));
                var rel = parent?.Bo.Top.Rels.FirstOrDefault(x => string.Equals(x.Id, Str(b, "relationshipId"), Ic));
                if (rel == null) return Err(404, "Parent record or relationship not found");
                var id = Str(b, "busObRecId");
                var child = string.IsNullOrEmpty(id) ? s.Create(s.BoById(Str(b, "busObId")) ?? rel.Target) : s.RecById(id);
                if (child == null) return Err(404, "Record not found");
                s.Apply(child, Arr(b, "fields"));
                if (!s.Links.Any(l => l.Rel == rel && l.Parent == parent && l.Child == child)) s.Links.Add(new Link { Rel = rel, Parent = parent, Child = child });
                return Results.Json(new
                {
                    parentBusObId = parent.Bo.Id, parentBusObPublicId = parent.PublicId, parentBusObRecId = parent.RecId,
                    busObPublicId = child.PublicId, busObRecId = child.RecId, hasError = false, errorCode = (string)null, errorMessage = (string)null
                });
            });

            IResult Related(string parentRecId, string relId, Action<Rec, Rel> change)
            {
                var parent = s.RecById(parentRecId);
                var rel = parent?.Bo.Top.Rels.FirstOrDefault(x => string.Equals(x.Id, relId, Ic));
                if (rel == null) return Err(404, "Parent record or relationship not found");
                change?.Invoke(parent, rel);
                var children = s.Links.Where(l => l.Rel == rel && l.Parent == parent).Select(l => Read(l.Child)).ToList();
                return Results.Json(new { parentBusObId = parent.Bo.Id, parentBusObRecId = parent.RecId, relationshipId = rel.Id, relatedBusinessObjects = children, totalRecords = children.Count, hasError = false });
            }

            const string relPath = "parentbusobid/{parentbusobid}/parentbusobrecid/{parentbusobrecid}/relationshipid/{relationshipid}";
            app.MapGet("/api/V1/getrelatedbusinessobject/" + relPath, (string parentbusobrecid, string relationshipid) =>
                Related(parentbusobrecid, relationshipid, null));

            app.MapGet("/api/V1/linkrelatedbusinessobject/" + relPath + "/busobid/{busobid}/busobrecid/{busobrecid}", (string parentbusobrecid, string relationshipid, string busobrecid) =>
                s.RecById(busobrecid) is not Rec child ? Err(404, "Record not found") : Related(parentbusobrecid, relationshipid, (p, rel) =>
                {
                    if (!s.Links.Any(l => l.Rel == rel && l.Parent == p && l.Child == child)) s.Links.Add(new Link { Rel = rel, Parent = p, Child = child });
                }));

            app.MapDelete("/api/V1/unlinkrelatedbusinessobject/" + relPath + "/busobid/{busobid}/busobrecid/{busobrecid}", (string parentbusobrecid, string relationshipid, string busobrecid) =>
                Related(parentbusobrecid, relationshipid, (p, rel) => s.Links.RemoveAll(l => l.Rel == rel && l.Parent == p && string.Equals(l.Child.RecId, busobrecid, Ic))));

            app.MapPost("/api/V1/uploadbusinessobjectattachment/filename/{filename}/busobid/{busobid}/busobrecid/{busobrecid}/offset/{offset}/totalsize/{totalsize}",
                async (HttpContext c, string filename, string busobid, string busobrecid, int offset, int totalsize) =>
                {
                    if (s.RecById(busobrecid) == null) return Err(404, "Record not found");
                    using var ms = new MemoryStream();
                    await c.Request.Body.CopyToAsync(ms);
                    var chunk = ms.ToArray();
                    var a = offset == 0 ? null : s.Attachments.LastOrDefault(x => x.BusObId == busobid && x.RecId == busobrecid && x.FileName == filename);
                    if (a == null) s.Attachments.Add(a = new Attachment { Id = Store.NewId(), BusObId = busobid, RecId = busobrecid, FileName = filename, Data = new byte[Math.Max(totalsize, offset + chunk.Length)] });
                    Array.Copy(chunk, 0, a.Data, offset, Math.Min(chunk.Length, a.Data.Length - offset));
                    return Results.Json(a.Id);
                });

            app.MapPost("/api/V1/searchontypename/typename/{typename}", async (HttpContext c, string typename) =>
            {
                var b = await Body(c);
                var bo = s.BoByName(typename);
                if (bo == null) return Err(404, "Business object not found");
                var filters = Arr(b, "filters").Select(f => (name: Str(f, "name"), value: Str(f, "value") ?? "")).ToList();
                var text = Str(b, "searchText");
                var rows = s.Recs.Where(r => bo.Holds(r) && filters.All(f => r[f.name].Contains(f.value, Ic))
                                             && (string.IsNullOrEmpty(text) || r.V.Values.Any(v => v.Contains(text, Ic)))).ToList();
                return Page(rows, Int(b, "start", 1) - 1, Int(b, "pageSize", 0), r => Read(r));
            });

            #endregion

            #region Searches

            app.MapPost("/api/V1/getsearchresults", async Task<IResult> (HttpContext c) => Search(s, await Body(c)));

            app.MapGet("/api/V1/getsearchitems/association/{association}", (string association) =>
                s.BoById(association) is not Bo b ? Err(404, "Business object not found") : Results.Json(new
                {
                    root = new
                    {
                        association = b.Id, folderId = Store.Hash("folder:" + b.Id), folderName = "Searches", childFolders = Array.Empty<object>(),
                        childItems = s.Searches.GetValueOrDefault(b.Id, new List<string>()).Select(n => new { association = b.Id, id = Store.Hash("search:" + b.Id + n), name = n }).ToList()
                    },
                    hasError = false
                }));

            #endregion

            #region Users, teams and gallery

            app.MapGet("/api/V3/getuserbyloginid", (string loginid) =>
                s.Users.FirstOrDefault(u => string.Equals(u.LoginId, loginid, Ic)) is not User u ? Err(404, "User not found") : Results.Json(new
                {
                    recordId = u.Rec.RecId, loginId = u.LoginId, publicId = u.Rec.PublicId, fullName = u.Rec["FullName"], busObId = u.Rec.Bo.Id,
                    fields = u.Rec.Bo.Fields.Select(f => Item(f, u.Rec[f.Name])).ToList(), hasError = false
                }));

            app.MapPost("/api/V2/saveuser", async (HttpContext c) =>
            {
                var b = await Body(c);
                var user = s.Users.FirstOrDefault(u => string.Equals(u.Rec.RecId, Str(b, "busObRecId"), Ic))
                           ?? s.Users.FirstOrDefault(u => string.Equals(u.LoginId, Str(b, "loginId"), Ic));
                if (user == null) return Err(404, "User not found");
                s.Apply(user.Rec, Arr(b, "userInfoFields"));
                if (!string.IsNullOrEmpty(Str(b, "password"))) user.Password = Str(b, "password");
                return Results.Json(Saved(user.Rec));
            });

            app.MapGet("/api/V2/getusersteams/userrecordid/{userrecordid}", (string userrecordid) => Results.Json(new
            {
                teams = s.Teams.Where(t => t.Members.Any(m => string.Equals(m.RecId, userrecordid, Ic)))
                               .Select(t => new { teamId = t.Id, teamName = t.Name, teamType = t.Type }).ToList(),
                hasError = false
            }));

            app.MapGet("/api/V1/getgalleryimage/name/{name}", (string name) =>
                s.Gallery.TryGetValue(name, out var image)
                    ? Results.Bytes(image, name.EndsWith(".png", Ic) ? "image/png" : name.EndsWith(".jpg", Ic) || name.EndsWith(".jpeg", Ic) ? "image/jpeg" : "application/octet-stream")
                    : Err(404, "Image not found"));

            app.MapPost("/api/V1/savegalleryimage", async (HttpContext c) =>
            {
                var b = await Body(c);
                var requested = string.IsNullOrEmpty(Str(b, "name")) ? Store.NewId() + ".png" : Path.GetFileName(Str(b, "name"));
                var name = requested;
                for (var n = 2; s.Gallery.ContainsKey(name); n++) name = Path.GetFileNameWithoutExtension(requested) + "_" + n + Path.GetExtension(requested);
                s.Gallery[name] = Convert.FromBase64String(Str(b, "base64EncodedImageData") ?? "");
                return Results.Json(new { name, hasError = false });
            });

            #endregion
        }
    }
}
