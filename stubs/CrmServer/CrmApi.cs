// Replacement of the CRM server for tests and local runs: answers the REST calls of part 024's client (paths under a version segment such as v6.0/, after any base path) from the in-memory store.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace CrmServer
{
    /// <summary>
    /// Requests arrive at HandleAsync, which resolves the path after its version segment,
    /// authenticates where the route needs it and lets DispatchAsync pick a handler by the first
    /// segment; the handlers read and write the shared CrmStore, while the three dictionaries below
    /// hold what only this instance keeps (pending duplicates, map session starting points, survey
    /// answers).
    /// </summary>
    public sealed class CrmApi
    {
        /// <summary>
        /// Read back by TouchSession on each authenticated request, and set again on every
        /// authenticated answer, so the next request names the same session id.
        /// </summary>
        private const string SessionCookie = "CRMSESSIONID";
        /// <summary>
        /// Matches a segment such as "v6", "v6.0" or "V12.3", but not "v6.0.1" or "version"; for
        /// "/crm/rest/v6.0/type/ADDRESS" the base is "crm/rest/v6.0" and Rest is ["type",
        /// "ADDRESS"].
        /// </summary>
        private static readonly Regex VersionSegment = new Regex(@"^v\d+(\.\d+)?$", RegexOptions.IgnoreCase);

        private readonly CrmStore _store;
        /// <summary>
        /// Keyed by the GGUID that DuplicateAsync hands out; the value is the record copied and
        /// whether its links go with it. CommitDuplicateAsync removes the entry, and both lock the
        /// dictionary itself.
        /// </summary>
        private readonly Dictionary<string, (CrmRecord Source, bool Links)> _duplicates = new Dictionary<string, (CrmRecord Source, bool Links)>();
        /// <summary>
        /// Map session id to its starting point as "latitude, longitude" text, or "none"; written
        /// on the session's POST and read for its map page title.
        /// </summary>
        private readonly Dictionary<string, string> _mapCenters = new Dictionary<string, string>();
        /// <summary>
        /// Questionnaire GGUID to the last answer sent to its survey page with ?answer=.
        /// </summary>
        private readonly Dictionary<string, string> _surveyAnswers = new Dictionary<string, string>();

        public CrmApi(CrmStore store)
        {
            _store = store;
        }

        /// <summary>The user of a bearer token that the sign-in service gave, where the server has one.</summary>
        public Func<string, CrmUser> BearerUser { get; set; }

        /// <summary>
        /// Per-request state. Rest is the path after the version segment; User and Session stay
        /// null on the routes answered without credentials.
        /// </summary>
        private sealed class Call
        {
            public HttpContext Context;
            public string Method;
            public string[] Rest;
            public CrmUser User;
            public CrmSession Session;
            public string BaseUrl;

            /// <summary>
            /// Past the end it gives null, so a handler can test an optional segment without
            /// checking the length first.
            /// </summary>
            public string Segment(int index) => index < Rest.Length ? Rest[index] : null;

            /// <summary>
            /// True only when the counts are equal; "*" matches any one segment and the rest
            /// compare ignoring case. Rest ["type","ADDRESS","recent","list"] matches
            /// Is("type","*","recent","list") but not Is("type","*","recent").
            /// </summary>
            public bool Is(params string[] segments)
            {
                return Rest.Length == segments.Length
                       && segments.Select((segment, index) => segment == "*" || string.Equals(segment, Rest[index], StringComparison.OrdinalIgnoreCase)).All(match => match);
            }

            /// <summary>
            /// An absent parameter and an empty one ("?x=") both give null; repeated values come
            /// back joined by commas, as StringValues.ToString joins them.
            /// </summary>
            public string Query(string name)
            {
                var value = Context.Request.Query[name].ToString();
                return string.IsNullOrEmpty(value) ? null : value;
            }
        }

        /// <summary>
        /// The order is fixed: split the path, find the version, build the Call, authenticate
        /// unless the route is public, then dispatch. Only SqlQueryException and JsonException
        /// become error pages; any other exception goes up to the host.
        /// </summary>
        public async Task HandleAsync(HttpContext context)
        {
            // The path is decoded whole first, so a "type/guid" reference sent with an encoded slash
            // splits like the rest.
            var segments = Uri.UnescapeDataString(context.Request.Path.Value ?? string.Empty).Split('/', StringSplitOptions.RemoveEmptyEntries);
            // The first segment that looks like a version splits base path from API path; with
            // none, the answer is 404 before any authentication.
            int versionIndex = Array.FindIndex(segments, segment => VersionSegment.IsMatch(segment));
            if (versionIndex < 0)
            {
                context.Response.StatusCode = (int)HttpStatusCode.NotFound;
                return;
            }

            var call = new Call
            {
                Context = context,
                Method = context.Request.Method.ToUpperInvariant(),
                Rest = segments.Skip(versionIndex + 1).ToArray(),
                BaseUrl = context.Request.Scheme + "://" + context.Request.Host + "/" + string.Join("/", segments.Take(versionIndex + 1).Select(Uri.EscapeDataString)) + "/"
            };

            // The database list is asked for before login, without credentials; a map session's page is opened by
            // its session id, a survey's page by its template's and questionnaire's (the web view holds no credentials).
            if (!call.Is("databases") && !(call.Is("geodata", "session", "*", "map") && call.Method == "GET")
                && !((call.Is("survey", "*") || call.Is("survey", "*", "*") && !call.Is("survey", "allowedSurveyTemplate", "list")) && call.Method == "GET"))
            {
                // Runs on every route but the database list, the map page and the survey pages,
                // which the condition above lets through.
                call.User = Authenticate(context.Request);
                if (call.User == null)
                {
                    context.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
                    // The Basic challenge lets an HTTP client retry with credentials.
                    context.Response.Headers["WWW-Authenticate"] = "Basic realm=\"CRM\"";
                    return;
                }

                // The session is found by the request's cookie and the user's name; its id goes
                // back as an HttpOnly cookie for the whole site.
                call.Session = _store.TouchSession(context.Request.Cookies[SessionCookie], call.User.Name);
                context.Response.Cookies.Append(SessionCookie, call.Session.Id, new CookieOptions { Path = "/", HttpOnly = true });
            }

            try
            {
                // Errors from the query parser and from malformed bodies (JsonNode.Parse,
                // FieldsOf) surface here and become 400 pages whose exceptionCode the client
                // reads.
                await DispatchAsync(call);
            }
            catch (SqlQueryException exception)
            {
                await WriteErrorAsync(context, HttpStatusCode.BadRequest, "INVALID_QUERY", exception.Message);
            }
            catch (JsonException exception)
            {
                await WriteErrorAsync(context, HttpStatusCode.BadRequest, "INVALID_JSON", exception.Message);
            }
        }

        /// <summary>
        /// HTTP Basic credentials checked against the seeded users, or a bearer token of the sign-in
        /// service; a wrong name, password or token gives no user.
        /// </summary>
        private CrmUser Authenticate(HttpRequest request)
        {
            // A missing header reads as an empty string, which matches neither scheme and gives
            // null.
            var header = request.Headers["Authorization"].ToString();
            if (header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            {
                // "Bearer " is seven characters; with no BearerUser set, every bearer token gives
                // no user.
                return BearerUser?.Invoke(header.Substring(7).Trim());
            }
            if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            string credentials;
            try
            {
                // The Basic payload is base64 of "name:password"; text that is not base64 gives no
                // user instead of an error.
                credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
            }
            catch (FormatException)
            {
                return null;
            }

            // The split is at the first colon, so a password may hold colons: "user:pa:ss" gives
            // name "user" and password "pa:ss".
            int colon = credentials.IndexOf(':');
            if (colon < 0)
            {
                return null;
            }

            return _store.FindUser(credentials.Substring(0, colon), credentials.Substring(colon + 1));
        }

        private async Task DispatchAsync(Call call)
        {
            // The first segment is lower-cased, so routing on it ignores case; the when clauses
            // narrow further, and where one segment has several cases the first that holds wins.
            // Anything unmatched falls through to the 404 at the end.
            var first = call.Segment(0)?.ToLowerInvariant();
            switch (first)
            {
                // Reaching this point means authentication already passed, so an empty 200
                // confirms the credentials.
                case "checklogin" when call.Rest.Length == 1:
                    call.Context.Response.StatusCode = (int)HttpStatusCode.OK;
                    return;
                case "databases":
                    // A fixed list with one default database; the route needs no credentials.
                    await WriteJsonAsync(call, new JsonArray(new JsonObject { ["Name"] = "CRM", ["IsDefault"] = true }));
                    return;
                case "sessions":
                    await SessionsAsync(call);
                    return;
                case "version" when call.Is("version", "server"):
                    // With the sign-in service the server is of a version that has it and its session endpoints.
                    await WriteSeedAsync(call, BearerUser != null ? "identityVersion" : "version");
                    return;
                case "languages":
                    await WriteSeedAsync(call, "languages");
                    return;
                case "property" when call.Method == "POST":
                    await PropertiesAsync(call);
                    return;
                case "user":
                    await UserAsync(call);
                    return;
                case "group" when call.Is("group", "full"):
                case "resource" when call.Is("resource", "full"):
                    await WriteJsonAsync(call, new JsonArray());
                    return;
                // Both "tags" and "tags/list" go to TagsAsync, which tells them apart.
                case "tags" when call.Is("tags", "list") || call.Is("tags"):
                    await TagsAsync(call);
                    return;
                case "metadata":
                    await MetadataAsync(call);
                    return;
                // "settings/app/..." with three or more segments goes to the app settings; a
                // two-segment "settings/X" reads the seed's settings under X lower-cased.
                case "settings" when call.Rest.Length >= 3 && string.Equals(call.Rest[1], "app", StringComparison.OrdinalIgnoreCase):
                    await AppSettingsAsync(call);
                    return;
                case "settings" when call.Rest.Length == 2:
                    await WriteSeedAsync(call, "settings", call.Rest[1].ToLowerInvariant());
                    return;
                case "apps":
                    await AppsAsync(call);
                    return;
                case "query" when call.Method == "POST":
                    await QueryAsync(call);
                    return;
                case "smartsearch" when call.Rest.Length == 1:
                    await SmartSearchAsync(call);
                    return;
                case "sync":
                    await SyncAsync(call);
                    return;
                case "type" when call.Rest.Length >= 2:
                    await TypeAsync(call);
                    return;
                case "survey" when call.Is("survey", "allowedSurveyTemplate", "list"):
                    await SurveyTemplatesAsync(call);
                    return;
                case "survey" when call.Is("survey", "*") || call.Is("survey", "*", "*"):
                    await SurveyPageAsync(call);
                    return;
                case "view" when call.Is("view", "calendar", "list") && call.Method == "GET":
                    // The user's saved calendar views (the seed's "calendarViews" under the user's name).
                    await WriteJsonAsync(call, _store.Seed["calendarViews"]?[call.User.Name]?.DeepClone() ?? new JsonArray());
                    return;
                case "geodata" when call.Rest.Length >= 2 && string.Equals(call.Rest[1], "session", StringComparison.OrdinalIgnoreCase):
                    await MapSessionAsync(call);
                    return;
            }

            call.Context.Response.StatusCode = (int)HttpStatusCode.NotFound;
        }

        #region Answers

        /// <summary>
        /// With an eTag, a matching If-None-Match gives 304 and no body; otherwise the tag goes out
        /// quoted in the ETag header before the body is written.
        /// </summary>
        private static async Task WriteJsonAsync(Call call, JsonNode json, HttpStatusCode status = HttpStatusCode.OK, string eTag = null)
        {
            if (eTag != null)
            {
                var ifNoneMatch = call.Context.Request.Headers["If-None-Match"].ToString();
                // The header is trimmed, leading W and / characters dropped and quotes trimmed, so
                // both W/"ABC" and "ABC" match eTag ABC.
                if (ifNoneMatch.Trim().TrimStart('W', '/').Trim('"') == eTag)
                {
                    call.Context.Response.StatusCode = (int)HttpStatusCode.NotModified;
                    return;
                }
                call.Context.Response.Headers["ETag"] = "\"" + eTag + "\"";
            }

            call.Context.Response.StatusCode = (int)status;
            call.Context.Response.ContentType = "application/json; charset=utf-8";
            // A null node is written as the JSON literal null.
            await call.Context.Response.WriteAsync(json?.ToJsonString() ?? "null", Encoding.UTF8);
        }

        /// <summary>
        /// The client reads the code from the element with id exceptionCode and the text from the
        /// one with id message; both are HTML-encoded.
        /// </summary>
        private static async Task WriteErrorAsync(HttpContext context, HttpStatusCode status, string code, string message)
        {
            context.Response.StatusCode = (int)status;
            context.Response.ContentType = "text/html; charset=utf-8";
            await context.Response.WriteAsync("<html><body><div id=\"exceptionCode\">" + WebUtility.HtmlEncode(code) + "</div><div id=\"message\">" + WebUtility.HtmlEncode(message) + "</div></body></html>", Encoding.UTF8);
        }

        private static void NotFound(Call call)
        {
            call.Context.Response.StatusCode = (int)HttpStatusCode.NotFound;
        }

        /// <summary>
        /// Walks the seed by the keys in turn; a missing key, or a value that is not an object on
        /// the way, ends as 404. ("settings", "country") reads Seed["settings"]["country"].
        /// </summary>
        private async Task WriteSeedAsync(Call call, params string[] path)
        {
            JsonNode node = _store.Seed;
            foreach (var key in path)
            {
                node = (node as JsonObject)?[key];
            }

            if (node == null)
            {
                NotFound(call);
                return;
            }

            // The ETag is the hash of the seed node's JSON, so unchanged seed data keeps its tag
            // across requests and the client can get 304.
            await WriteJsonAsync(call, node.DeepClone(), eTag: Hash(node.ToJsonString()));
        }

        /// <summary>
        /// The first 16 upper-case hex digits (64 bits) of the SHA-1 of the UTF-8 text; it serves
        /// only as an ETag.
        /// </summary>
        private static string Hash(string text)
        {
            return Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes(text))).Substring(0, 16);
        }

        /// <summary>
        /// An empty or blank body gives null rather than a parse error; text that is not JSON
        /// throws JsonException, which HandleAsync answers with 400 INVALID_JSON.
        /// </summary>
        private static async Task<JsonNode> ReadJsonAsync(Call call)
        {
            using (var reader = new StreamReader(call.Context.Request.Body, Encoding.UTF8))
            {
                var text = await reader.ReadToEndAsync();
                return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text);
            }
        }

        private static async Task<byte[]> ReadBytesAsync(Call call)
        {
            using (var buffer = new MemoryStream())
            {
                await call.Context.Request.Body.CopyToAsync(buffer);
                return buffer.ToArray();
            }
        }

        /// <summary>
        /// A missing, empty or non-numeric value gives the fallback; numbers are read in the
        /// invariant culture.
        /// </summary>
        private static int IntQuery(Call call, string name, int fallback)
        {
            return int.TryParse(call.Query(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : fallback;
        }

        /// <summary>
        /// One page (counted from 1) of a list; a page size below 1 means all.
        /// </summary>
        private static List<T> Page<T>(List<T> items, int page, int entriesPerPage)
        {
            // A size below 1 returns the same list, not a copy. Otherwise page 3 of 20 skips 40
            // and takes 20; a page of 0 or below reads as page 1 through Math.Max.
            if (entriesPerPage < 1)
            {
                return items;
            }
            return items.Skip(Math.Max(0, page - 1) * entriesPerPage).Take(entriesPerPage).ToList();
        }

        #endregion

        #region Session, server and user

        private async Task SessionsAsync(Call call)
        {
            // GET "sessions" lists the user's sessions, flagging the one of this request; DELETE
            // "sessions/ID" ends one and answers 204, or 404 when the store ends none.
            if (call.Method == "GET" && call.Rest.Length == 1)
            {
                var sessions = new JsonArray();
                foreach (var session in _store.GetSessions(call.User.Name))
                {
                    sessions.Add(new JsonObject
                    {
                        ["id"] = session.Id,
                        ["currentSession"] = session.Id == call.Session.Id,
                        ["clientDisplayname"] = "DorvaLin",
                        ["firstAccess"] = session.FirstAccess.ToString("o", CultureInfo.InvariantCulture),
                        ["lastRefresh"] = session.LastAccess.ToString("o", CultureInfo.InvariantCulture),
                        ["expired"] = false
                    });
                }
                await WriteJsonAsync(call, sessions);
                return;
            }

            if (call.Method == "DELETE")
            {
                var ended = _store.EndSession(call.User.Name, call.Segment(1));
                call.Context.Response.StatusCode = (int)(ended ? HttpStatusCode.NoContent : HttpStatusCode.NotFound);
                return;
            }

            NotFound(call);
        }

        /// <summary>
        /// The server properties of the groups named in the posted array (all when none are named).
        /// </summary>
        private async Task PropertiesAsync(Call call)
        {
            // A body that is not an array gives null, and null or an empty list means every group.
            var groups = ((await ReadJsonAsync(call)) as JsonArray)?.Select(group => group?.GetValue<string>()).Where(group => group != null).ToList();
            var properties = new JsonArray();
            foreach (var property in (_store.Seed["properties"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
            {
                var group = property["group"]?.GetValue<string>();
                // Group names compare ignoring case; a property with no group is kept only when
                // all groups are asked for.
                if (groups == null || groups.Count == 0 || groups.Contains(group, StringComparer.OrdinalIgnoreCase))
                {
                    properties.Add(property.DeepClone());
                }
            }

            var answer = new JsonObject { ["properties"] = properties };
            await WriteJsonAsync(call, answer, eTag: Hash(answer.ToJsonString()));
        }

        private async Task UserAsync(Call call)
        {
            if (call.Is("user", "self"))
            {
                // The caller's own user: its fields, privileges and licensed modules, with no
                // super groups; the ETag is the hash of this answer.
                var user = new JsonObject
                {
                    ["fields"] = call.User.Fields.DeepClone(),
                    ["PrivilegedOperations"] = new JsonArray(call.User.PrivilegedOperations.Select(privilege => (JsonNode)privilege).ToArray()),
                    ["LicensedModules"] = new JsonArray(call.User.LicensedModules.Select(module => (JsonNode)module).ToArray()),
                    ["directSuperGroups"] = new JsonArray()
                };
                await WriteJsonAsync(call, user, eTag: Hash(user.ToJsonString()));
                return;
            }

            if (call.Is("user", "full"))
            {
                var users = new JsonArray();
                // Asked for the users' rights on some types, every user holds them (the seed's types are fully accessible).
                var types = call.Query("object-types")?.Split(',', StringSplitOptions.RemoveEmptyEntries);
                foreach (var user in _store.Users)
                {
                    var json = new JsonObject { ["objectType"] = "USER", ["fields"] = user.Fields.DeepClone() };
                    if (types != null)
                    {
                        // Each requested type is echoed as a granted permission type on every
                        // user.
                        json["GRANTEDFOREIGNEDITPERMISSIONTYPES"] = new JsonArray(types.Select(type => (JsonNode)type).ToArray());
                    }
                    users.Add(json);
                }
                await WriteJsonAsync(call, users);
                return;
            }

            // The public holidays (the seed's "holidays") within interval-start..interval-end.
            if (call.Is("user", "self", "holidaysettings"))
            {
                // The interval is start-inclusive and end-exclusive; a missing or unparseable
                // bound leaves that side open, and holidays without a parseable Date are left out.
                var from = ParseDate(call.Query("interval-start"));
                var to = ParseDate(call.Query("interval-end"));
                var holidays = (_store.Seed["holidays"] as JsonArray ?? new JsonArray()).Where(holiday =>
                    ParseDate(holiday?["Date"]?.GetValue<string>()) is DateTimeOffset date && (from == null || date >= from) && (to == null || date < to));
                await WriteJsonAsync(call, new JsonArray(holidays.Select(holiday => holiday.DeepClone()).ToArray()));
                return;
            }

            if (call.Is("user", "self", "logininformation"))
            {
                // The user's logins (the sessions it opened), the latest first.
                var logins = new JsonArray();
                foreach (var session in _store.GetSessions(call.User.Name).OrderByDescending(session => session.FirstAccess))
                {
                    logins.Add(new JsonObject { ["clientName"] = "Mobile", ["loginTimeStamp"] = session.FirstAccess });
                }
                await WriteJsonAsync(call, logins);
                return;
            }

            NotFound(call);
        }

        #endregion

        #region Metadata and apps

        /// <summary>
        /// A missing or non-object seed entry gives a fresh empty object, so lookups on it need no
        /// null check.
        /// </summary>
        private JsonObject Metadata => _store.Seed["metadata"] as JsonObject ?? new JsonObject();

        private JsonObject TypeMetadata(string objectType)
        {
            // The type name matches ignoring case; with no match FirstOrDefault gives a default
            // pair whose Value is null, so the answer is null.
            return Metadata.FirstOrDefault(pair => string.Equals(pair.Key, objectType, StringComparison.OrdinalIgnoreCase)).Value as JsonObject;
        }

        private async Task MetadataAsync(Call call)
        {
            if (call.Is("metadata", "country"))
            {
                // The country names by their codes.
                var countries = new JsonObject();
                foreach (var country in (_store.Seed["settings"]?["country"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                {
                    // Each entry's "key" becomes a property; a later entry with the same key
                    // overwrites an earlier one.
                    countries[country["key"].GetValue<string>()] = country["displayValue"]?.DeepClone();
                }
                await WriteJsonAsync(call, countries);
                return;
            }

            if (!call.Is("metadata"))
            {
                NotFound(call);
                return;
            }

            // object-types filters by type ignoring case; without it every type is answered.
            var wanted = call.Query("object-types")?.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            var answer = new JsonObject();
            foreach (var pair in Metadata)
            {
                if (wanted == null || wanted.Contains(pair.Key, StringComparer.OrdinalIgnoreCase))
                {
                    answer[pair.Key] = pair.Value?.DeepClone();
                    // Writable runs on the clone just stored in the answer, so the seed's metadata
                    // stays as it is.
                    Writable(answer[pair.Key]?["fields"] as JsonObject);
                }
            }

            await WriteJsonAsync(call, answer, eTag: Hash(answer.ToJsonString()));
        }

        /// <summary>
        /// Every field of the seed's fully accessible types may be written, unless it says otherwise.
        /// </summary>
        private static JsonObject Writable(JsonObject fields)
        {
            // Only fields that are objects and carry no accessPermission get "Full"; a field that
            // already names a permission keeps it, and a null fields object returns null.
            foreach (var field in fields?.Select(pair => pair.Value).OfType<JsonObject>().Where(field => field["accessPermission"] == null) ?? Enumerable.Empty<JsonObject>())
            {
                field["accessPermission"] = "Full";
            }
            return fields;
        }

        /// <summary>
        /// The sync settings of a type (the seed's "syncInfo"), naming the type; a type without
        /// them is not found.
        /// </summary>
        private async Task SyncInfoAsync(Call call, string objectType)
        {
            // The type name matches the seed key ignoring case.
            var syncInfo = (_store.Seed["syncInfo"] as JsonObject)?.FirstOrDefault(pair => string.Equals(pair.Key, objectType, StringComparison.OrdinalIgnoreCase)).Value as JsonObject;
            if (syncInfo == null)
            {
                NotFound(call);
                return;
            }

            var answer = (JsonObject)syncInfo.DeepClone();
            // The type goes back upper-cased as TypeAsync passes it, whatever the seed key's case.
            answer["dataObjectType"] = objectType;
            await WriteJsonAsync(call, answer, eTag: Hash(answer.ToJsonString()));
        }

        /// <summary>
        /// Which address fields a contact person shares with its organisation and who may edit
        /// them (the seed's "addressFieldRelations").
        /// </summary>
        private async Task AddressFieldRelationsAsync(Call call)
        {
            var answer = new JsonObject { ["addressFieldRelations"] = _store.Seed["addressFieldRelations"]?.DeepClone() ?? new JsonArray() };
            await WriteJsonAsync(call, answer, eTag: Hash(answer.ToJsonString()));
        }

        private async Task AppsAsync(Call call)
        {
            // An in-app web app's files, as the server hosts the app's package: the seed's "webAppContent" by app id and path.
            if (call.Rest.Length >= 4 && string.Equals(call.Rest[1], "content", StringComparison.OrdinalIgnoreCase))
            {
                // apps/content/APP/js/main.js reads Seed["webAppContent"]["APP"]["js/main.js"];
                // the rest of the path is joined with slashes into one key.
                var file = _store.Seed["webAppContent"]?[call.Rest[2]]?[string.Join("/", call.Rest.Skip(3))]?.GetValue<string>();
                if (file == null)
                {
                    NotFound(call);
                    return;
                }
                // Only a .js path is sent as JavaScript; everything else goes as HTML, with the
                // default 200 status.
                call.Context.Response.ContentType = call.Rest[^1].EndsWith(".js", StringComparison.OrdinalIgnoreCase) ? "application/javascript" : "text/html; charset=utf-8";
                await call.Context.Response.WriteAsync(file);
                return;
            }

            var apps = _store.Seed["apps"] as JsonObject ?? new JsonObject();
            // The version is the JSON text of the seed value, "1" when there is none; it is
            // answered and used as the ETag as it is.
            var version = apps["version"]?.ToJsonString() ?? "1";
            if (call.Is("apps", "version"))
            {
                await WriteJsonAsync(call, new JsonObject { ["version"] = version }, eTag: version);
                return;
            }

            if (call.Is("apps", "full") && call.Method == "POST")
            {
                // The posted whitelist names the optional apps the client supports; the seed holds only
                // standard apps, which every client gets, so the answer is the whole seed.
                var answer = new JsonObject();
                foreach (var pair in apps)
                {
                    // The version is answered by apps/version, not by the app list.
                    if (pair.Key == "version")
                    {
                        continue;
                    }
                    answer[pair.Key] = pair.Value?.DeepClone();
                }
                await WriteJsonAsync(call, answer, eTag: Hash(answer.ToJsonString()));
                return;
            }

            NotFound(call);
        }

        private static JsonObject AppSettingValues(JsonObject properties)
        {
            // Every answer of values, stored or effective, is wrapped with apiVersion "1".
            return new JsonObject { ["apiVersion"] = "1", ["properties"] = properties };
        }

        /// <summary>
        /// The settings of the apps: their schemas (from the seed), the values stored per app in
        /// the global and the user scope, and the effective values (global, overlaid by the user's).
        /// </summary>
        private async Task AppSettingsAsync(Call call)
        {
            if (call.Is("settings", "app", "list") && call.Method == "GET")
            {
                var schemas = new JsonObject { ["apps"] = _store.Seed["appSettingSchemas"]?.DeepClone() ?? new JsonObject() };
                await WriteJsonAsync(call, schemas, eTag: Hash(schemas.ToJsonString()));
                return;
            }

            // DispatchAsync sends only paths of three or more segments here, so Rest[2] exists;
            // for "settings/app/list" with a method other than GET it is read as an app id.
            var appId = call.Rest[2];
            if (call.Rest.Length == 3 && call.Method == "GET")
            {
                // The user's values overlay the global ones key by key, so a key set in both
                // scopes shows the user's value.
                var effective = _store.GetAppSettings(appId, "global", call.User.Name);
                foreach (var pair in _store.GetAppSettings(appId, "user", call.User.Name).ToList())
                {
                    // A JsonNode can have only one parent, so each value is cloned before it goes
                    // into another object; ToList takes the pairs first, before any node is moved.
                    effective[pair.Key] = pair.Value?.DeepClone();
                }
                var answer = AppSettingValues(effective);
                await WriteJsonAsync(call, answer, eTag: Hash(answer.ToJsonString()));
                return;
            }

            if (call.Rest.Length != 4)
            {
                NotFound(call);
                return;
            }

            // The fourth segment names the scope, such as "global" or "user", and is handed to the
            // store as it is.
            var scope = call.Rest[3];
            switch (call.Method)
            {
                case "GET":
                    var values = AppSettingValues(_store.GetAppSettings(appId, scope, call.User.Name));
                    await WriteJsonAsync(call, values, eTag: Hash(values.ToJsonString()));
                    return;
                case "PUT":
                case "POST":
                    var body = await ReadJsonAsync(call) as JsonObject ?? new JsonObject();
                    var properties = body["properties"] as JsonObject ?? new JsonObject();
                    var removed = (body["removedProperties"] as JsonArray)?.Select(name => name?.GetValue<string>()).Where(name => name != null);
                    // PUT and POST differ only in the flag call.Method == "PUT" given to the
                    // store; the removed names are those of removedProperties that are strings.
                    _store.SetAppSettings(appId, scope, call.User.Name, properties, call.Method == "PUT", removed);
                    call.Context.Response.StatusCode = (int)HttpStatusCode.NoContent;
                    return;
            }

            NotFound(call);
        }

        #endregion

        #region Queries and search

        private async Task QueryAsync(Call call)
        {
            var body = await ReadJsonAsync(call) as JsonObject;
            var sql = body?["query"]?.GetValue<string>();
            // An empty query is refused here before the parser sees it.
            if (string.IsNullOrWhiteSpace(sql))
            {
                await WriteErrorAsync(call.Context, HttpStatusCode.BadRequest, "INVALID_QUERY", "The query is empty.");
                return;
            }

            // A SqlQueryException from parsing or running goes up to HandleAsync, which answers
            // 400 INVALID_QUERY.
            var query = SqlQuery.Parse(sql);
            List<JsonObject> rows;
            lock (_store.Lock)
            {
                // Run gets the records of the query's type, a function giving a record's linked
                // records (the other end of each link, GUIDs compared ignoring case, missing
                // records dropped) and one giving the attribute of a link; the store lock is held
                // while it runs.
                rows = query.Run(_store.All(query.ObjectType), guid => _store.Links(query.ObjectType, guid).Select(link => string.Equals(link.Guid1, guid, StringComparison.OrdinalIgnoreCase) ? _store.Get(link.ObjectType2, link.Guid2) : _store.Get(link.ObjectType1, link.Guid1)).Where(other => other != null),
                    (target, source) => LinkAttribute(source, target));
            }
            // Defaults are page 1 with 100 rows; the page is cut after the lock is released.
            var page = Page(rows, IntQuery(call, "page", 1), IntQuery(call, "entries-per-page", 100));
            await WriteJsonAsync(call, new JsonArray(page.Select(row => (JsonNode)row).ToArray()));
        }

        /// <summary>
        /// The attribute of the link between a source and a target record, as a link query reports it, where the source type's
        /// metadata describes that attribute for the target type ("linkAttributes"); other links go as general ones.
        /// </summary>
        private string LinkAttribute(CrmRecord source, CrmRecord target)
        {
            // The first link joining the two records decides.
            var link = _store.Links(source.ObjectType, source.Guid).FirstOrDefault(candidate => candidate.Touches(target.ObjectType, target.Guid));
            var described = (TypeMetadata(source.ObjectType)?["linkAttributes"]?[target.ObjectType] as JsonObject)?.Select(pair => pair.Key);
            // The link's attribute is reported only when the source type's linkAttributes for the
            // target type has it as a key, ignoring case; a link with attribute "employee" where
            // linkAttributes.ADDRESS holds "Employee" reports "employee", any other gives null.
            return link?.Attribute != null && described?.Contains(link.Attribute, StringComparer.OrdinalIgnoreCase) == true ? link.Attribute : null;
        }

        /// <summary>
        /// A record's search columns' values (the type's searchColumnNames in the metadata), joined by spaces.
        /// </summary>
        private string SearchCaption(CrmRecord record)
        {
            // Scalar values only, empty ones skipped: with searchColumnNames ["NAME","TOWN1"],
            // NAME "North Office" and no TOWN1, the caption is "North Office".
            var columns = (TypeMetadata(record.ObjectType)?["searchColumnNames"] as JsonArray)?.Select(column => (string)column) ?? Enumerable.Empty<string>();
            return string.Join(" ", columns.Select(column => record.Fields[column] is JsonValue value ? value.ToString() : null).Where(value => !string.IsNullOrEmpty(value)));
        }

        /// <summary>
        /// Finds the records whose search columns (the type's searchColumnNames in the metadata)
        /// contain every word of the search term.
        /// </summary>
        private async Task SmartSearchAsync(Call call)
        {
            // Words are split on spaces; a query with no words finds nothing, as the check below
            // requires at least one word.
            var words = (call.Query("query") ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var types = call.Query("object-types")?.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            var hits = new List<(CrmRecord Record, string Caption)>();
            lock (_store.Lock)
            {
                foreach (var record in _store.All(null))
                {
                    if (types != null && !types.Contains(record.ObjectType, StringComparer.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    var text = SearchCaption(record);
                    // Every word must occur somewhere in the caption, ignoring case and order:
                    // "off nor" finds "North Office".
                    if (words.Length > 0 && words.All(word => text.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0))
                    {
                        hits.Add((record, text));
                    }
                }
            }

            // Defaults are 20 hits per page and page 1.
            int entriesPerPage = IntQuery(call, "entries-per-page", 20);
            int pageIndex = IntQuery(call, "page", 1);
            var page = Page(hits, pageIndex, entriesPerPage);
            var results = new JsonArray();
            foreach (var (record, caption) in page)
            {
                results.Add(new JsonObject
                {
                    ["objectType"] = record.ObjectType,
                    ["GGUID"] = record.Guid,
                    ["caption"] = caption,
                    ["detailInfo"] = record.ObjectType
                });
            }

            // resultCount counts this page, numHits all hits; numPages rounds up, so 45 hits at 20
            // per page give (45 + 19) / 20 = 3, and a size below 1 gives one page.
            await WriteJsonAsync(call, new JsonObject
            {
                ["resultCount"] = page.Count,
                ["numHits"] = hits.Count,
                ["numPages"] = entriesPerPage < 1 ? 1 : (hits.Count + entriesPerPage - 1) / entriesPerPage,
                ["results"] = results
            });
        }

        #endregion

        #region Records, links and documents

        // tags/list: the user tags there are (the seed's and those assigned to records); tags: the user tags as smart tags,
        // those containing the value searched for.
        private async Task TagsAsync(Call call)
        {
            List<string> tags;
            lock (_store.Lock)
            {
                // The seed's tags first, then those on records; Distinct removes repeats
                // case-sensitively.
                tags = ((_store.Seed["userTags"] as JsonArray) ?? new JsonArray()).Select(tag => (string)tag)
                    .Concat(_store.All(null).SelectMany(record => record.UserTags)).Distinct().ToList();
            }
            if (call.Is("tags", "list"))
            {
                await WriteJsonAsync(call, new JsonArray(tags.Select(tag => (JsonNode)tag).ToArray()));
                return;
            }
            // "value" wins over "any"; with neither the empty string matches every tag, since
            // Contains("") is true.
            var value = call.Query("value") ?? call.Query("any") ?? "";
            var type = call.Query("type");
            // Only user tags exist here, so a type other than "user" gets an empty list.
            await WriteJsonAsync(call, SmartTags(type == null || type == "user"
                ? tags.Where(tag => tag.Contains(value, StringComparison.OrdinalIgnoreCase)).ToList() : new List<string>()));
        }

        /// <summary>
        /// The tags are copied under the store lock, so the answer is built from a snapshot.
        /// </summary>
        private List<string> UserTagsOf(CrmRecord record)
        {
            lock (_store.Lock)
            {
                return record.UserTags.ToList();
            }
        }

        private static JsonArray SmartTags(IEnumerable<string> userTags) =>
            new JsonArray(userTags.Select(tag => (JsonNode)new JsonObject { ["type"] = "user", ["value"] = tag }).ToArray());

        private async Task TypeAsync(Call call)
        {
            // The type is upper-cased, so the comparisons below with "ADDRESS", "GWOPPORTUNITY"
            // and the rest hold whatever case the client sends.
            var objectType = call.Rest[1].ToUpperInvariant();
            var third = call.Segment(2);

            if (call.Rest.Length == 2 && call.Method == "POST")
            {
                await CreateAsync(call, objectType);
                return;
            }

            // Three segments: the keyword actions are tried first, and anything else, a keyword
            // sent with another method included, is taken as a GGUID for RecordAsync, so DELETE
            // type/ADDRESS/list looks for a record "list".
            if (call.Rest.Length == 3)
            {
                switch (third.ToLowerInvariant())
                {
                    case "schema" when call.Method == "GET":
                        await SchemaAsync(call, objectType);
                        return;
                    case "description" when call.Method == "GET":
                        var description = TypeMetadata(objectType);
                        if (description == null)
                        {
                            NotFound(call);
                            return;
                        }
                        await WriteJsonAsync(call, description.DeepClone());
                        return;
                    case "list" when call.Method == "GET":
                        await ListAsync(call, objectType);
                        return;
                    case "file" when call.Method == "POST":
                        await UploadDocumentAsync(call, objectType);
                        return;
                    case "saveandreturnsyncrecord" when call.Method == "POST" || call.Method == "PUT":
                        await SaveAndReturnAsync(call, objectType);
                        return;
                    case "syncinfo" when call.Method == "GET":
                        await SyncInfoAsync(call, objectType);
                        return;
                    case "addressfieldrelations" when call.Method == "GET" && objectType == "ADDRESS":
                        await AddressFieldRelationsAsync(call);
                        return;
                    case "duplicate" when call.Method == "POST":
                        await DuplicateAsync(call, objectType);
                        return;
                    case "duplicates" when call.Method == "POST" && objectType == "ADDRESS":
                        await DuplicatesAsync(call);
                        return;
                    case "availableproducts" when call.Method == "GET" && objectType == "GWOPPORTUNITY":
                        // The available products are all BSPRODUCT records, with ListAsync's query
                        // filters.
                        await ListAsync(call, "BSPRODUCT");
                        return;
                    case "recalculatevalues" when call.Method == "PUT" && objectType == "GWOPPORTUNITYPOS":
                        await RecalculateAsync(call);
                        return;
                }

                await RecordAsync(call, objectType, third);
                return;
            }

            // The report routes come before the record lookup, since "template" is not a GGUID.
            if (objectType == "REPORT" && string.Equals(third, "template", StringComparison.OrdinalIgnoreCase))
            {
                await ReportAsync(call);
                return;
            }

            // These routes (recent list, view list, duplicate commit, hotline times) are matched
            // before the null check, because their third segment names no record.
            var record = _store.Get(objectType, third);
            var fourth = call.Segment(3)?.ToLowerInvariant();

            if (call.Is("type", "*", "recent", "list") && call.Method == "GET")
            {
                var recent = _store.RecentlyUsed(call.User.Name, objectType);
                await WriteJsonAsync(call, new JsonArray(recent.Select(item => (JsonNode)item.ToJson()).ToArray()));
                return;
            }

            if (call.Is("type", "*", "view", "list") && call.Method == "GET")
            {
                // No saved views are kept here.
                await WriteJsonAsync(call, new JsonArray());
                return;
            }

            if (call.Is("type", "*", "duplicate", "*") && call.Method == "POST")
            {
                await CommitDuplicateAsync(call, objectType, call.Rest[3]);
                return;
            }

            if (call.Is("type", "task", "ticket", "hotlinetimes") && call.Method == "POST")
            {
                await HotlineTimesAsync(call);
                return;
            }

            if (record == null)
            {
                NotFound(call);
                return;
            }

            // DependentsAsync checks the exact length itself.
            if (fourth == "dependenttype" && call.Rest.Length >= 5)
            {
                await DependentsAsync(call, record, call.Rest[4].ToUpperInvariant());
                return;
            }

            if (call.Rest.Length == 4)
            {
                switch (fourth)
                {
                    case "recent" when call.Method == "POST":
                        _store.MarkRecentlyUsed(call.User.Name, record);
                        call.Context.Response.StatusCode = (int)HttpStatusCode.OK;
                        return;
                    // Any method goes to FileAsync, which answers GET, PUT and POST.
                    case "file":
                        await FileAsync(call, record);
                        return;
                    case "dossier" when call.Method == "POST":
                        await CreateLinkAsync(call, record);
                        return;
                    case "convert" when call.Method == "POST" && objectType == "GWSLLEAD":
                        // A lead becomes an opportunity of its subject (the client then marks the lead converted); the answer names the new record.
                        var opportunity = _store.Create("GWOPPORTUNITY", new JsonObject { ["KEYWORD"] = record.Fields["KEYWORD"]?.DeepClone(), ["OWNERNAME"] = call.User.Fields["DISPLAYNAME"]?.DeepClone() });
                        await WriteJsonAsync(call, new JsonObject { ["gguid"] = opportunity.Guid, ["type"] = opportunity.ObjectType });
                        return;
                    case "tags" when call.Method == "GET":
                        await WriteJsonAsync(call, SmartTags(UserTagsOf(record)));
                        return;
                    case "address" when call.Method == "POST" && objectType == "GWDISTRIBUTION":
                        // Addresses join a distribution list: each one not yet in it is linked to it.
                        foreach (var guid in ((await ReadJsonAsync(call)) as JsonArray ?? new JsonArray()).Select(node => (string)node).Where(guid => _store.Get("ADDRESS", guid) != null))
                        {
                            if (!_store.Links(objectType, record.Guid).Any(link => link.Touches("ADDRESS", guid)))
                            {
                                _store.AddLink(objectType, record.Guid, "ADDRESS", guid, string.Empty, null, null);
                            }
                        }

                        call.Context.Response.StatusCode = (int)HttpStatusCode.NoContent;
                        return;
                    case "journal" when call.Method == "GET":
                        // Defaults are 100 entries and page 1; page 3 of 10 skips 20, and a page
                        // of 0 or below gives a negative skip, which Skip treats as none.
                        var size = int.TryParse(call.Query("page-size"), out var pageSize) ? pageSize : 100;
                        var skip = ((int.TryParse(call.Query("page"), out var page) ? page : 1) - 1) * size;
                        List<JsonObject> entries;
                        lock (_store.Lock)
                        {
                            entries = record.History.Skip(skip).Take(size).ToList();
                        }
                        await WriteJsonAsync(call, new JsonObject { ["entries"] = new JsonArray(entries.Select(entry => entry.DeepClone()).ToArray()) });
                        return;
                }
            }

            if (call.Rest.Length == 5)
            {
                if (fourth == "tags" && string.Equals(call.Rest[4], "user", StringComparison.OrdinalIgnoreCase) && call.Method == "POST")
                {
                    var body = await ReadJsonAsync(call) as JsonObject ?? new JsonObject();
                    lock (_store.Lock)
                    {
                        // Unassigning runs before assigning, so a tag named in both lists ends
                        // assigned; names compare case-sensitively and null names are not added.
                        record.UserTags.RemoveAll(tag => (body["unassign"] as JsonArray)?.Any(removed => (string)removed == tag) == true);
                        record.UserTags.AddRange((body["assign"] as JsonArray ?? new JsonArray()).Select(added => (string)added).Where(added => added != null && !record.UserTags.Contains(added)));
                    }
                    call.Context.Response.StatusCode = (int)HttpStatusCode.OK;
                    return;
                }

                if (fourth == "link" && string.Equals(call.Rest[4], "list", StringComparison.OrdinalIgnoreCase) && call.Method == "GET")
                {
                    await LinksAsync(call, record);
                    return;
                }

                if (fourth == "address" && objectType == "GWDISTRIBUTION" && string.Equals(call.Rest[4], "list", StringComparison.OrdinalIgnoreCase) && call.Method == "GET")
                {
                    // A distribution list's contacts: the addresses linked to it.
                    var fields = call.Query("fields")?.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                    // Each link's other end is taken; missing records and non-addresses drop out,
                    // as null?.ObjectType is null.
                    var members = _store.Links(objectType, record.Guid).Select(link => link.Guid1 == record.Guid ? _store.Get(link.ObjectType2, link.Guid2) : _store.Get(link.ObjectType1, link.Guid1))
                        .Where(member => member?.ObjectType == "ADDRESS").ToList();
                    JsonArray list;
                    lock (_store.Lock)
                    {
                        list = new JsonArray(members.Select(member => (JsonNode)member.ToJson(fields)).ToArray());
                    }
                    await WriteJsonAsync(call, list);
                    return;
                }

                if (fourth == "address" && objectType == "GWDISTRIBUTION" && call.Method == "DELETE")
                {
                    // An address leaves the distribution list: its link to the list goes.
                    var removed = _store.RemoveLink(objectType, record.Guid, "ADDRESS", call.Rest[4], string.Empty);
                    call.Context.Response.StatusCode = (int)(removed ? HttpStatusCode.NoContent : HttpStatusCode.NotFound);
                    return;
                }

                if (fourth == "hierarchicallinks" && call.Method == "GET")
                {
                    JsonArray parents;
                    lock (_store.Lock)
                    {
                        // Only the PRIMARYLINK hierarchy is known; any other name gives an empty
                        // list.
                        parents = string.Equals(call.Rest[4], "PRIMARYLINK", StringComparison.OrdinalIgnoreCase) ? PrimaryLinkParents(record) : new JsonArray();
                    }
                    await WriteJsonAsync(call, parents);
                    return;
                }

                if (fourth == "dossier" && string.Equals(call.Rest[4], "full", StringComparison.OrdinalIgnoreCase) && call.Method == "GET")
                {
                    await DossierAsync(call, record);
                    return;
                }

                if (fourth == "file" && string.Equals(call.Rest[4], "lock", StringComparison.OrdinalIgnoreCase) && call.Method == "DELETE")
                {
                    // The edit is discarded: the stored file stays as it was.
                    Unlock(record);
                    call.Context.Response.StatusCode = (int)HttpStatusCode.NoContent;
                    return;
                }

                if (fourth == "dossier" && call.Method == "DELETE")
                {
                    // The client names the link by its sides, "leftGuid@leftType@rightGuid@rightType", and its attribute after them if it has one.
                    var sides = call.Rest[4].Split('@');
                    // "G1@ADDRESS@G2@GWOPPORTUNITY@Contact" removes the link between ADDRESS G1
                    // and GWOPPORTUNITY G2 with attribute "Contact"; fewer than four parts give
                    // 404.
                    var removed = sides.Length >= 4 && _store.RemoveLink(sides[1], sides[0], sides[3], sides[2], sides.Length > 4 ? sides[4] : string.Empty);
                    call.Context.Response.StatusCode = (int)(removed ? HttpStatusCode.NoContent : HttpStatusCode.NotFound);
                    return;
                }
            }

            NotFound(call);
        }

        /// <summary>
        /// A record's primary link parents, root first: its nearest parent is the record of the last possible type of the type's
        /// "primaryLinkParents" that it is linked to by an attribute its metadata describes for that type ("linkAttributes"); the
        /// parents above are that parent's own, as far as they are of the record's parent types.
        /// </summary>
        private JsonArray PrimaryLinkParents(CrmRecord record)
        {
            // Called under the store lock and recursive: each level finds the nearest parent and
            // asks the same of it.
            var metadata = TypeMetadata(record.ObjectType);
            var parentTypes = (metadata?["primaryLinkParents"]?["parentObjectTypes"] as JsonArray)?.Select(type => (string)type).ToList() ?? new List<string>();
            // Types are tried from the last listed backward, so the last type that has a linked
            // record wins.
            foreach (var parentType in Enumerable.Reverse(parentTypes))
            {
                // metadata is not null here, as parentTypes is empty without it.
                var attributes = (metadata["linkAttributes"]?[parentType] as JsonObject)?.Select(pair => pair.Key).ToList() ?? new List<string>();
                // Among the record's links with a described attribute, the first whose other end
                // exists and is of this parent type is the parent.
                var parent = _store.Links(record.ObjectType, record.Guid)
                    .Where(link => attributes.Contains(link.Attribute, StringComparer.OrdinalIgnoreCase))
                    .Select(link => link.Guid1 == record.Guid ? _store.Get(link.ObjectType2, link.Guid2) : _store.Get(link.ObjectType1, link.Guid1))
                    .FirstOrDefault(candidate => candidate?.ObjectType == parentType);
                if (parent == null)
                {
                    continue;
                }

                var caption = SearchCaption(parent);
                // The parent's own chain comes first, kept only where its types are among this
                // record's parent types: with parent types ["A","B"], a linked B whose chain is
                // [A1] gives [A1, B1].
                var chain = new JsonArray(PrimaryLinkParents(parent).Where(above => parentTypes.Contains((string)above["objectType"])).Select(above => above.DeepClone()).ToArray());
                chain.Add(new JsonObject { ["objectType"] = parent.ObjectType, ["gguid"] = parent.Guid, ["caption"] = caption, ["description"] = string.Empty });
                return chain;
            }

            return new JsonArray();
        }

        /// <summary>
        /// A record's dependent records (an opportunity's positions, by their OPPORTUNITYGUID): read them all, or
        /// save the list, which replaces them.
        /// </summary>
        private async Task DependentsAsync(Call call, CrmRecord parent, string objectType)
        {
            // The parent field is fixed, whatever the dependent type.
            const string parentField = "OPPORTUNITYGUID";
            // Re-reads the store on each call, so the answer after a save shows the saved state.
            List<CrmRecord> Dependents() => _store.All(objectType).Where(dependent => string.Equals(dependent.Fields[parentField]?.ToString(), parent.Guid, StringComparison.OrdinalIgnoreCase)).ToList();
            // PUT on five segments (type/X/GUID/dependenttype/Y) saves and then answers the list;
            // GET needs six, and anything else is 404.
            if (call.Method == "PUT" && call.Rest.Length == 5)
            {
                var saved = ((await ReadJsonAsync(call)) as JsonArray ?? new JsonArray()).Select(FieldsOf).ToList();
                // Dependents missing from the saved list are deleted: stored P1, P2, P3 and a save
                // of P1 plus one without a GGUID delete P2 and P3, update P1 and create the new
                // one.
                foreach (var old in Dependents().Where(old => saved.All(fields => fields["GGUID"]?.ToString() != old.Guid)))
                {
                    _store.Delete(objectType, old.Guid);
                }
                foreach (var fields in saved)
                {
                    // Each saved record is tied to the parent, so it is in the list that follows.
                    fields[parentField] = parent.Guid;
                    var old = _store.Get(objectType, fields["GGUID"]?.ToString() ?? string.Empty);
                    if (old == null) _store.Create(objectType, fields); else _store.Update(old, fields);
                }
            }
            else if (call.Method != "GET" || call.Rest.Length != 6)
            {
                NotFound(call);
                return;
            }
            JsonArray list;
            lock (_store.Lock)
            {
                list = new JsonArray(Dependents().Select(dependent => (JsonNode)dependent.ToJson()).ToArray());
            }
            await WriteJsonAsync(call, list);
        }

        /// <summary>
        /// Positions with the changed field set and their prices worked out again: the adjusted price from the
        /// product price less the discounts (unless that price or the total was the change), the total from it.
        /// </summary>
        private async Task RecalculateAsync(Call call)
        {
            var body = await ReadJsonAsync(call) as JsonObject ?? new JsonObject();
            var changed = body["changedFieldName"]?.ToString();
            var positions = new JsonArray();
            foreach (var position in (body["positions"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
            {
                var fields = FieldsOf(position);
                if (changed != null)
                {
                    // The change is applied to every position before the prices are worked out.
                    fields[changed] = body["newfieldValue"]?.DeepClone();
                }
                // A missing or non-numeric field counts as 0; numbers are read in the invariant
                // culture.
                decimal Get(string name) => decimal.TryParse(fields[name]?.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out var number) ? number : 0m;
                var quantity = Get("QUANTITY");
                // With PRODUCTPRICE 200, DISCOUNT 10 (percent) and DISCOUNTABSOLUT 5 the price is
                // 200 × 0.9 − 5 = 175; with QUANTITY 3 the total is 525. A new TOTALPRICE of 600
                // with quantity 3 gives price 200; with quantity 0 the formula is used and the
                // total is 0.
                var price = changed == "ADJUSTEDPRICE" ? Get(changed) : changed == "TOTALPRICE" && quantity != 0 ? Get(changed) / quantity : Get("PRODUCTPRICE") * (1 - Get("DISCOUNT") / 100) - Get("DISCOUNTABSOLUT");
                fields["ADJUSTEDPRICE"] = price;
                fields["TOTALPRICE"] = price * quantity;
                // The answer keeps each position's objectType and carries its recalculated copy of
                // the fields.
                positions.Add(new JsonObject { ["objectType"] = position["objectType"]?.DeepClone(), ["fields"] = fields });
            }
            await WriteJsonAsync(call, positions);
        }

        /// <summary>
        /// A ticket's hotline times: from its start, the response and escalation deadlines that the seed's
        /// "hotlineTimes" give for its priority (hours); the answer is the ticket's fields.
        /// </summary>
        private async Task HotlineTimesAsync(Call call)
        {
            var body = await ReadJsonAsync(call) as JsonObject ?? new JsonObject();
            var start = ParseDate(body["START_DT"]?.ToString());
            var priority = body["GWSPRIORITY"]?.ToString();
            // A missing or unparseable start, or no priority, gives 400.
            if (start == null || priority == null)
            {
                call.Context.Response.StatusCode = (int)HttpStatusCode.BadRequest;
                return;
            }
            // The priority matches ignoring case; an unknown one answers START_DT alone.
            var times = (_store.Seed["hotlineTimes"] as JsonObject)?.FirstOrDefault(pair => string.Equals(pair.Key, priority, StringComparison.OrdinalIgnoreCase)).Value;
            // Times go out in UTC to the second with a Z; hours may be fractional, so 1.5 adds
            // ninety minutes. A start without an offset is read as UTC.
            string At(double hours) => start.Value.UtcDateTime.AddHours(hours).ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
            var fields = new JsonObject { ["START_DT"] = At(0) };
            if (times?["response"] != null)
            {
                fields["TORESPONSETIME"] = At(times["response"].GetValue<double>());
            }
            if (times?["escalation"] != null)
            {
                fields["TICKETESCALATIONTIME1"] = At(times["escalation"].GetValue<double>());
            }
            await WriteJsonAsync(call, fields);
        }

        private static JsonObject FieldsOf(JsonNode body)
        {
            // A body that is not an object, the null of an empty body included, throws
            // JsonException, which becomes 400 INVALID_JSON.
            if (!(body is JsonObject json))
            {
                throw new JsonException("A data object is expected.");
            }
            // A missing "fields" gives an empty object; the clone has no parent, so it can be
            // stored or attached elsewhere.
            return (json["fields"] as JsonObject)?.DeepClone() as JsonObject ?? new JsonObject();
        }

        /// <summary>
        /// Stores a new record; the answer carries its address (Location, ending in the new GGUID)
        /// and its ETag, as the client reads them.
        /// </summary>
        private async Task CreateAsync(Call call, string objectType)
        {
            var fields = FieldsOf(await ReadJsonAsync(call));
            // A GGUID sent by the client is dropped; only SurveyLink may set one again, for a
            // questionnaire whose online link must name it.
            fields.Remove("GGUID");
            // A new record is its creator's (OWNERNAME, the owner a team calendar shows).
            if (string.IsNullOrEmpty(fields["OWNERNAME"]?.ToString()))
            {
                fields["OWNERNAME"] = call.User.Fields["DISPLAYNAME"]?.DeepClone();
            }
            // A new time record is its creator's too (USERGUID, whose records the time recording calendar shows).
            if (objectType == "ITDTIME" && string.IsNullOrEmpty(fields["USERGUID"]?.ToString()))
            {
                fields["USERGUID"] = call.User.Fields["GGUID"]?.DeepClone();
            }
            SurveyLink(call, objectType, fields);
            var record = _store.Create(objectType, fields);
            // The parameter counts even without a value: Query gives null for
            // "?tag-as-recently-used", and ContainsKey catches it.
            if (call.Query("tag-as-recently-used") != null || call.Context.Request.Query.ContainsKey("tag-as-recently-used"))
            {
                _store.MarkRecentlyUsed(call.User.Name, record);
            }

            // No body: the client reads the new GGUID from the end of Location, and the ETag.
            call.Context.Response.StatusCode = (int)HttpStatusCode.Created;
            call.Context.Response.Headers["Location"] = call.BaseUrl + "type/" + record.ObjectType + "/" + record.Guid;
            call.Context.Response.Headers["ETag"] = "\"" + record.ETag + "\"";
        }

        /// <summary>
        /// A copy of a record under a new GGUID, kept until it is committed (with the original's links, if asked).
        /// </summary>
        private async Task DuplicateAsync(Call call, string objectType)
        {
            var source = _store.Get(objectType, call.Query("gguid") ?? string.Empty);
            if (source == null)
            {
                NotFound(call);
                return;
            }
            // Only the copy's GGUID is new; nothing goes to the store until the copy is committed.
            var copy = source.ToJson();
            var guid = CrmStore.NewGuid();
            copy["fields"]["GGUID"] = guid;
            lock (_duplicates)
            {
                // Links are copied only for copy-links exactly "true".
                _duplicates[guid] = (source, call.Query("copy-links") == "true");
            }
            await WriteJsonAsync(call, copy, HttpStatusCode.Created);
        }

        private async Task CommitDuplicateAsync(Call call, string objectType, string guid)
        {
            (CrmRecord Source, bool Links) duplicate;
            lock (_duplicates)
            {
                // The entry is removed as it is read, so a GGUID commits at most once and a second
                // commit gets 404.
                if (!_duplicates.Remove(guid, out duplicate))
                {
                    NotFound(call);
                    return;
                }
            }
            // The client sends the fields it changed; the others are the original's.
            var fields = (JsonObject)duplicate.Source.Fields.DeepClone();
            foreach (var pair in FieldsOf(await ReadJsonAsync(call)).ToList())
            {
                fields[pair.Key] = pair.Value?.DeepClone();
            }
            // The record keeps the GGUID handed out for the copy, whatever the body says.
            fields["GGUID"] = guid;
            var record = _store.Create(objectType, fields);
            // Links are those of the source at commit time; the copy takes the source's side, and
            // each role stays with its side, so a source on side 1 yields a copy on side 1 with
            // Role1.
            foreach (var link in duplicate.Links ? _store.Links(duplicate.Source.ObjectType, duplicate.Source.Guid) : new List<CrmLink>())
            {
                var first = link.Guid1 == duplicate.Source.Guid;
                _store.AddLink(record.ObjectType, record.Guid, first ? link.ObjectType2 : link.ObjectType1, first ? link.Guid2 : link.Guid1, link.Attribute, first ? link.Role1 : link.Role2, first ? link.Role2 : link.Role1);
            }
            call.Context.Response.Headers["ETag"] = "\"" + record.ETag + "\"";
            call.Context.Response.StatusCode = (int)HttpStatusCode.OK;
        }

        /// <summary>
        /// The addresses like the posted one: the same name, or the same company, where it has one.
        /// </summary>
        private async Task DuplicatesAsync(Call call)
        {
            var fields = FieldsOf(await ReadJsonAsync(call));
            // A posted value counts only when it is not blank, and matches after trimming,
            // ignoring case: " north office " matches "North Office". A blank posted company
            // therefore matches no address by company.
            bool Same(CrmRecord record, string field) => fields[field]?.ToString() is string value && value.Trim().Length > 0
                && string.Equals(value.Trim(), record.Fields[field]?.ToString()?.Trim(), StringComparison.OrdinalIgnoreCase);
            JsonArray list;
            lock (_store.Lock)
            {
                list = new JsonArray(_store.All("ADDRESS").Where(record => Same(record, "NAME") || Same(record, "COMPNAME")).Select(record => (JsonNode)record.ToJson()).ToArray());
            }
            await WriteJsonAsync(call, list);
        }

        private async Task SaveAndReturnAsync(Call call, string objectType)
        {
            var fields = FieldsOf(await ReadJsonAsync(call));
            var guid = fields["GGUID"]?.GetValue<string>();
            var existing = guid == null ? null : _store.Get(objectType, guid);
            // PUT must name a stored record; POST creates or updates.
            if (call.Method == "PUT" && existing == null)
            {
                NotFound(call);
                return;
            }

            if (existing == null)
            {
                // Only a new record gets a survey link.
                SurveyLink(call, objectType, fields);
            }
            var record = existing != null ? _store.Update(existing, fields, call.User) : _store.Create(objectType, fields);
            call.Context.Response.Headers["ETag"] = "\"" + record.ETag + "\"";
            // 200 with the stored record after an update, 201 after a create; the ETag header is
            // set before the body goes out.
            await WriteJsonAsync(call, record.ToJson(), existing != null ? HttpStatusCode.OK : HttpStatusCode.Created);
        }

        private async Task RecordAsync(Call call, string objectType, string guid)
        {
            var record = _store.Get(objectType, guid);
            if (record == null)
            {
                NotFound(call);
                return;
            }

            switch (call.Method)
            {
                case "GET":
                    // The parameter only needs to be present to mark the record as recently used.
                    if (call.Context.Request.Query.ContainsKey("tag-as-recently-used"))
                    {
                        _store.MarkRecentlyUsed(call.User.Name, record);
                    }
                    var fields = call.Query("fields")?.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                    var json = record.ToJson(fields);
                    if (call.Context.Request.Query.ContainsKey("isfavorite"))
                    {
                        // With isfavorite present, the answer says whether the caller marked the
                        // record a favourite.
                        json["isFavorite"] = _store.IsFavorite(call.User.Name, objectType, guid);
                    }
                    await WriteJsonAsync(call, json, eTag: record.ETag);
                    return;

                case "PUT":
                    // An update made on an older version than the stored one is refused, as the
                    // If-Match header asks.
                    var ifMatch = call.Context.Request.Headers["If-Match"].ToString().Trim().Trim('"');
                    // No or empty If-Match skips the check; otherwise the tag, quotes trimmed,
                    // must equal the stored one.
                    if (!string.IsNullOrEmpty(ifMatch) && ifMatch != record.ETag)
                    {
                        call.Context.Response.StatusCode = (int)HttpStatusCode.PreconditionFailed;
                        return;
                    }
                    var body = await ReadJsonAsync(call);
                    // The permissions the client sends replace the stored ones (before the update counts its version).
                    record.Permissions = body?["permissions"]?.DeepClone() as JsonArray ?? record.Permissions;
                    _store.Update(record, FieldsOf(body), call.User);
                    call.Context.Response.Headers["ETag"] = "\"" + record.ETag + "\"";
                    call.Context.Response.StatusCode = (int)HttpStatusCode.OK;
                    return;

                case "DELETE":
                    // The record's JSON is taken before deletion and is the answer.
                    var deleted = record.ToJson();
                    _store.Delete(objectType, guid);
                    await WriteJsonAsync(call, deleted);
                    return;
            }

            NotFound(call);
        }

        private async Task SchemaAsync(Call call, string objectType)
        {
            var metadata = TypeMetadata(objectType);
            if (metadata == null)
            {
                NotFound(call);
                return;
            }

            // The schema lists the type's fields from the metadata, made writable on a clone.
            await WriteJsonAsync(call, new JsonObject
            {
                ["name"] = objectType,
                ["properties"] = new JsonObject { ["fields"] = Writable(metadata["fields"]?.DeepClone() as JsonObject ?? new JsonObject()) }
            });
        }

        /// <summary>
        /// The records of a type; with interval-start and interval-end, only those whose interval
        /// fields (the type's "intervalFields" in the metadata, start and end) meet the interval.
        /// </summary>
        private async Task ListAsync(Call call, string objectType)
        {
            IEnumerable<CrmRecord> records = _store.All(objectType);
            var start = ParseDate(call.Query("interval-start"));
            var end = ParseDate(call.Query("interval-end"));
            // Interval filtering applies only when the type names exactly two interval fields;
            // otherwise interval-start and interval-end are ignored.
            var intervalFields = (TypeMetadata(objectType)?["intervalFields"] as JsonArray)?.Select(field => field?.GetValue<string>()).ToList();
            if ((start != null || end != null) && intervalFields != null && intervalFields.Count == 2)
            {
                records = records.Where(record =>
                {
                    var recordStart = ParseDate((record.Fields[intervalFields[0]] as JsonValue)?.ToString());
                    // A record without an end is treated as ending when it starts.
                    var recordEnd = ParseDate((record.Fields[intervalFields[1]] as JsonValue)?.ToString()) ?? recordStart;
                    // Kept when it starts no later than the interval's end and ends no earlier
                    // than its start, both bounds inclusive; records with no parseable start drop
                    // out.
                    return recordStart != null && (end == null || recordStart <= end) && (start == null || recordEnd >= start);
                });
            }

            // A team filter keeps the records whose OWNERNAME is one of the named users (the logged-in
            // user by its marker, others by OID); records of no owner are the public ones.
            var team = call.Query("team-filter")?.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            if (team != null)
            {
                // A user is in the team by OID, or is the caller when an entry ends in
                // "LoggedInUser"; owners are compared by display name, case-sensitively.
                var owners = _store.Users.Where(user => team.Contains(user.Fields["OID"]?.ToString()) || (user == call.User && team.Any(entry => entry.EndsWith("LoggedInUser"))))
                    .Select(user => user.Fields["DISPLAYNAME"]?.ToString()).ToList();
                var publicRecords = team.Any(entry => entry.EndsWith("PublicRecords"));
                // A record whose OWNERNAME is missing or null is kept only when an entry ends in
                // "PublicRecords".
                records = records.Where(record => record.Fields["OWNERNAME"] is JsonValue owner ? owners.Contains(owner.ToString()) : publicRecords);
            }

            var fields = call.Query("fields")?.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            JsonArray list;
            lock (_store.Lock)
            {
                // records is a lazy query, so the filters above run here, under the store lock.
                list = new JsonArray(records.Select(record => (JsonNode)record.ToJson(fields)).ToArray());
            }
            await WriteJsonAsync(call, list);
        }

        private static DateTimeOffset? ParseDate(string text)
        {
            // AssumeUniversal reads text without an offset as UTC; null or unparseable text gives
            // null.
            return DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var date) ? date : (DateTimeOffset?)null;
        }

        private async Task CreateLinkAsync(Call call, CrmRecord record)
        {
            var otherType = call.Query("object-type2");
            var otherGuid = call.Query("gguid2");
            // Both parameters are needed and must name a stored record; the record itself was
            // found by TypeAsync.
            if (otherType == null || otherGuid == null || _store.Get(otherType, otherGuid) == null)
            {
                NotFound(call);
                return;
            }

            // Attribute and roles are optional and go in as null when missing.
            var link = _store.AddLink(record.ObjectType, record.Guid, otherType, otherGuid, call.Query("attribute"), call.Query("role1"), call.Query("role2"));
            call.Context.Response.StatusCode = (int)HttpStatusCode.Created;
            // The Location ends in the new link's GGUID.
            call.Context.Response.Headers["Location"] = call.BaseUrl + "type/" + record.ObjectType + "/" + record.Guid + "/dossier/" + link.Guid;
            await Task.CompletedTask;
        }

        private async Task LinksAsync(Call call, CrmRecord record)
        {
            var targetType = call.Query("object-type");
            var targetGuid = call.Query("gguid");
            var attribute = call.Query("attribute");
            // Without gguid, the GUID of the side whose type is object-type (side 1 when its type
            // matches, side 2 otherwise) takes its place in Touches; the attribute compares
            // ignoring case.
            var links = _store.Links(record.ObjectType, record.Guid).Where(link =>
                (targetType == null || link.Touches(targetType, targetGuid ?? (string.Equals(link.ObjectType1, targetType, StringComparison.OrdinalIgnoreCase) ? link.Guid1 : link.Guid2)))
                && (attribute == null || string.Equals(link.Attribute, attribute, StringComparison.OrdinalIgnoreCase)));
            await WriteJsonAsync(call, new JsonArray(links.Select(link => (JsonNode)link.ToJson()).ToArray()));
        }

        /// <summary>
        /// The records linked to a record, optionally only of the given object types and matching
        /// the search term.
        /// </summary>
        private async Task DossierAsync(Call call, CrmRecord record)
        {
            var types = call.Query("object-types")?.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            var search = call.Query("search");
            var linked = new List<JsonNode>();
            lock (_store.Lock)
            {
                foreach (var link in _store.Links(record.ObjectType, record.Guid))
                {
                    // The other end is found by comparing GUIDs ignoring case.
                    var isLeft = string.Equals(link.Guid1, record.Guid, StringComparison.OrdinalIgnoreCase);
                    var other = _store.Get(isLeft ? link.ObjectType2 : link.ObjectType1, isLeft ? link.Guid2 : link.Guid1);
                    if (other == null || (types != null && !types.Contains(other.ObjectType, StringComparer.OrdinalIgnoreCase)))
                    {
                        continue;
                    }
                    // A record matches the search when any scalar field contains it, ignoring
                    // case; objects and arrays are not searched.
                    if (search != null && other.Fields.All(pair => !(pair.Value is JsonValue value) || value.ToString().IndexOf(search, StringComparison.OrdinalIgnoreCase) < 0))
                    {
                        continue;
                    }
                    var json = other.ToJson();
                    // The link's GGUID goes with each record, so the client can name the link,
                    // e.g. to remove it.
                    json["linkGguid"] = link.Guid;
                    linked.Add(json);
                }
            }

            // Page size defaults to 0, so without entries-per-page every linked record is
            // answered.
            var page = Page(linked, IntQuery(call, "page", 1), IntQuery(call, "entries-per-page", 0));
            await WriteJsonAsync(call, new JsonArray(page.Select(item => item.DeepClone()).ToArray()));
        }

        /// <summary>
        /// A new document from the posted file: a DOCUMENT record holding the content, its name
        /// taken from the request's Content-Disposition and its extension from the
        /// ZALDETOR-FILE-EXTENSION header when given.
        /// </summary>
        private async Task UploadDocumentAsync(Call call, string objectType)
        {
            var content = await ReadBytesAsync(call);
            var fields = new JsonObject();
            var disposition = call.Context.Request.Headers["Content-Disposition"].ToString();
            // The name may be quoted or not and ends at a quote or semicolon: `attachment;
            // filename="plan.pdf"` gives plan.pdf.
            var match = Regex.Match(disposition, "filename=\"?([^\";]+)\"?");
            if (match.Success)
            {
                fields["FILENAME"] = match.Groups[1].Value;
            }
            var extension = call.Context.Request.Headers["ZALDETOR-FILE-EXTENSION"].ToString();
            if (!string.IsNullOrEmpty(extension))
            {
                // The extension header sets both the extension and the file type.
                fields["FILEEXTENSION"] = extension;
                fields["GWFILETYPE"] = extension;
            }
            // The record is created first, then its content is stored with the request's content
            // type, octet-stream when none is given.
            var record = _store.Create(objectType, fields);
            _store.SetFile(record, content, call.Context.Request.ContentType ?? "application/octet-stream");

            call.Context.Response.StatusCode = (int)HttpStatusCode.Created;
            call.Context.Response.Headers["Location"] = call.BaseUrl + "type/" + record.ObjectType + "/" + record.Guid + "/file";
            call.Context.Response.Headers["ETag"] = "\"" + record.ETag + "\"";
        }

        /// <summary>
        /// The seed's survey templates (questionnaire master copies) for a record's type; COMPANY and CONTACT templates are
        /// the addresses'.
        /// </summary>
        private async Task SurveyTemplatesAsync(Call call)
        {
            var templates = (_store.Seed["surveyTemplates"]?.AsArray().ToArray() ?? new JsonNode[0]).Where(template =>
            {
                // COMPANY and CONTACT templates are offered for ADDRESS; types compare with
                // object-type ignoring case.
                var type = (string)template["fields"]["GWDATAOBJECT"];
                return string.Equals(type == "COMPANY" || type == "CONTACT" ? "ADDRESS" : type, call.Query("object-type"), StringComparison.OrdinalIgnoreCase);
            });
            await WriteJsonAsync(call, new JsonArray(templates.Select(template => template.DeepClone()).ToArray()));
        }

        /// <summary>
        /// A new questionnaire's online link: the page of its template's survey form for this questionnaire (its GGUID is
        /// given here, which the store keeps).
        /// </summary>
        private static void SurveyLink(Call call, string objectType, JsonObject fields)
        {
            // Only a questionnaire made from a template (MASTERCOPYGUID) gets a link; a GGUID is
            // made when missing, so the link can name it.
            if (objectType == "GWQUESTIONAIRE" && fields["MASTERCOPYGUID"] != null)
            {
                if (string.IsNullOrEmpty(fields["GGUID"]?.ToString()))
                {
                    fields["GGUID"] = CrmStore.NewGuid();
                }
                // The link is "BASE/survey/TEMPLATE/QUESTIONNAIRE", answered by SurveyPageAsync
                // without credentials.
                fields["GWONLINELINKWEB"] = call.BaseUrl + "survey/" + fields["MASTERCOPYGUID"] + "/" + fields["GGUID"];
            }
        }

        /// <summary>
        /// A survey template's form page (survey/TEMPLATE[/QUESTIONNAIRE]): its name, a question and the save button (qBtnSave)
        /// the app presses. The form is sent to the questionnaire's page (?answer=...), which keeps the answer, shows it from
        /// then on and reports the save in its progress dialog (qProgressDlg), as the app reads it.
        /// </summary>
        private async Task SurveyPageAsync(Call call)
        {
            // The template GGUID matches case-sensitively.
            var template = (_store.Seed["surveyTemplates"]?.AsArray().ToArray() ?? new JsonNode[0]).FirstOrDefault(item => (string)item["fields"]["GGUID"] == call.Rest[1]);
            var questionnaire = call.Rest.Length > 2 ? _store.Get("GWQUESTIONAIRE", call.Rest[2]) : null;
            // A method other than GET, an unknown template, or a questionnaire path naming no
            // stored questionnaire gives 404; survey/TEMPLATE alone shows an empty answer.
            if (template == null || call.Method != "GET" || call.Rest.Length > 2 && questionnaire == null)
            {
                NotFound(call);
                return;
            }
            var answer = call.Context.Request.Query["answer"].ToString();
            // Saving needs a known questionnaire and the answer parameter, even empty, so an empty
            // answer overwrites the stored one.
            var saved = questionnaire != null && call.Context.Request.Query.ContainsKey("answer");
            if (saved)
            {
                _surveyAnswers[questionnaire.Guid] = answer;
            }
            // The page always shows the stored answer, the one just saved included.
            answer = questionnaire == null ? string.Empty : _surveyAnswers.GetValueOrDefault(questionnaire.Guid, string.Empty);
            call.Context.Response.ContentType = "text/html; charset=utf-8";
            await call.Context.Response.WriteAsync("<html><head><title>Survey: " + WebUtility.HtmlEncode((string)template["fields"]["KEYWORD"]) + "</title></head><body>"
                + "<form><p>" + WebUtility.HtmlEncode((string)template["question"]) + " <input name=\"answer\" value=\"" + WebUtility.HtmlEncode(answer) + "\"></p>"
                + "<button class=\"qBtnSave\">Save</button></form>"
                + (saved ? "<div class=\"qProgressDlg\"><div class=\"gwt-Label\">Saved</div><button class=\"gwt-Button\">Close</button></div>" : string.Empty)
                + "</body></html>");
        }

        /// <summary>
        /// A map session (geodata/session: open with POST, close with DELETE) and its map page: the addresses with a town,
        /// named in its title with the session's starting point, each a marker linking to the record (FormOpen) and to the
        /// route to it (FormMap).
        /// </summary>
        private async Task MapSessionAsync(Call call)
        {
            if (call.Rest.Length == 2 && call.Method == "POST")
            {
                var id = CrmStore.NewGuid();
                // The starting point is kept as "latitude, longitude" from GeoDataSearchCenter, or
                // "none" when it is missing.
                var center = (await ReadJsonAsync(call))["GeoDataSearchCenter"];
                _mapCenters[id] = center == null ? "none" : center["Latitude"] + ", " + center["Longitude"];
                // The page URL is relative to the base, and its GET needs no credentials.
                await WriteJsonAsync(call, new JsonObject { ["SessionId"] = id, ["Url"] = "geodata/session/" + id + "/map" });
                return;
            }
            if (call.Rest.Length == 3 && call.Method == "DELETE")
            {
                // Closing only echoes the id; the starting point stays kept.
                await WriteJsonAsync(call, new JsonObject { ["SessionId"] = call.Rest[2] });
                return;
            }
            if (!call.Is("geodata", "session", "*", "map") || call.Method != "GET")
            {
                NotFound(call);
                return;
            }

            // Only addresses with a non-empty TOWN1 become markers.
            var markers = _store.All("ADDRESS").Select(record => record.ToJson()["fields"]).Where(fields => !string.IsNullOrEmpty((string)fields["TOWN1"])).ToList();
            call.Context.Response.ContentType = "text/html; charset=utf-8";
            await call.Context.Response.WriteAsync("<html><head><title>Map: " + string.Join(", ", markers.Select(fields => fields["NAME"] + " (" + fields["TOWN1"] + ")"))
                + "; starting point: " + _mapCenters.GetValueOrDefault(call.Rest[2], "none") + "</title></head><body>"
                + string.Concat(markers.Select(fields => "<p><a href=\"GW:///Command=FormOpen;Tableguid=0x" + fields["GGUID"] + "\">" + fields["NAME"] + "</a> <a href=\"GW:///Command=FormMap;Tableguid=0x" + fields["GGUID"] + "\">Route</a></p>"))
                + "</body></html>");
        }

        /// <summary>
        /// The seed's report templates of a type (type/report/template/TYPE), or the report of a record made from one
        /// (type/report/template/RECORD/TEMPLATE, GET, or POST with export options): its metadata (FileType) alone, or
        /// its content from the record's fields, as JSON or as a text file, as the template's fileType says.
        /// </summary>
        private async Task ReportAsync(Call call)
        {
            var templates = _store.Seed["reportTemplates"]?.AsArray().ToArray() ?? new JsonNode[0];
            // type/report/template/TYPE lists that type's templates, each as objectType with
            // KEYWORD and GGUID.
            if (call.Rest.Length == 4 && call.Method == "GET")
            {
                await WriteJsonAsync(call, new JsonArray(templates.Where(template => string.Equals((string)template["objectType"], call.Rest[3], StringComparison.OrdinalIgnoreCase))
                    .Select(template => (JsonNode)new JsonObject { ["objectType"] = (string)template["objectType"], ["fields"] = new JsonObject { ["KEYWORD"] = (string)template["keyword"], ["GGUID"] = (string)template["gguid"] } }).ToArray()));
                return;
            }

            // Five segments: Rest[3] is the record's GGUID and Rest[4] the template's; the record
            // is looked up in the template's type.
            var found = templates.FirstOrDefault(template => call.Rest.Length == 5 && string.Equals((string)template["gguid"], call.Rest[4], StringComparison.OrdinalIgnoreCase));
            var record = found == null ? null : _store.Get((string)found["objectType"], call.Rest[3]);
            if (record == null)
            {
                NotFound(call);
                return;
            }

            // exportOptions is a JSON string inside the body and is parsed a second time.
            var options = call.Method == "POST" ? JsonNode.Parse((string)(await ReadJsonAsync(call))["exportOptions"]) : null;
            var fileType = (string)found["fileType"];
            // requestContent false answers only the file type; missing or true sends the content.
            if (options?["requestContent"]?.GetValue<bool>() == false)
            {
                await WriteJsonAsync(call, new JsonObject { ["FileType"] = fileType });
                return;
            }

            var fields = (JsonObject)record.ToJson()["fields"];
            if (fileType == "json")
            {
                await WriteJsonAsync(call, fields.DeepClone());
                return;
            }

            call.Context.Response.ContentType = "text/plain; charset=utf-8";
            // Text reports are the keyword line, then one "KEY: value" line per field: keyword
            // "Visit" and NAME "North" give "Visit\nNAME: North\n".
            await call.Context.Response.WriteAsync((string)found["keyword"] + "\n" + string.Concat(fields.Select(field => field.Key + ": " + field.Value + "\n")));
        }

        private void Unlock(CrmRecord record)
        {
            // Clearing both checkout fields releases a document locked by FileAsync.
            _store.Update(record, new JsonObject { ["CHECKOUTUSERGUID"] = null, ["CHECKOUTUSERDESCRIPTION"] = null });
        }

        private async Task FileAsync(Call call, CrmRecord record)
        {
            if (call.Method == "GET")
            {
                if (record.File == null)
                {
                    NotFound(call);
                    return;
                }
                // Only read-only=false locks the document for the caller; a missing or other value
                // reads it without locking.
                if (call.Query("read-only") == "false")
                {
                    // A checkout for editing locks the document for the caller.
                    _store.Update(record, new JsonObject { ["CHECKOUTUSERGUID"] = call.User.Guid, ["CHECKOUTUSERDESCRIPTION"] = call.User.Fields["DISPLAYNAME"]?.DeepClone() });
                }
                call.Context.Response.StatusCode = (int)HttpStatusCode.OK;
                call.Context.Response.ContentType = record.FileContentType ?? "application/octet-stream";
                call.Context.Response.ContentLength = record.File.Length;
                call.Context.Response.Headers["ETag"] = "\"" + record.ETag + "\"";
                await call.Context.Response.Body.WriteAsync(record.File, 0, record.File.Length);
                return;
            }

            if (call.Method == "PUT" || call.Method == "POST")
            {
                // New content ends the checkout, so the document is unlocked after upload.
                _store.SetFile(record, await ReadBytesAsync(call), call.Context.Request.ContentType ?? "application/octet-stream");
                Unlock(record);
                call.Context.Response.Headers["ETag"] = "\"" + record.ETag + "\"";
                call.Context.Response.StatusCode = (int)HttpStatusCode.OK;
                return;
            }

            NotFound(call);
        }

        #endregion

        #region Synchronization

        private static JsonObject SyncConfiguration(int maxJournalId)
        {
            // The view limits are fixed; maxJournalId is the journal id up to which the run syncs.
            return new JsonObject
            {
                ["settings"] = new JsonObject { ["view"] = new JsonObject { ["viewLimit"] = 7, ["viewRecordLimit"] = 500 } },
                ["state"] = new JsonObject { ["maxJournalId"] = maxJournalId }
            };
        }

        private static string Text(JsonObject json, params string[] names)
        {
            foreach (var name in names)
            {
                // Keys match ignoring case; the first name with a scalar value wins, and a null
                // object gives null.
                var pair = json?.FirstOrDefault(item => string.Equals(item.Key, name, StringComparison.OrdinalIgnoreCase));
                if (pair?.Value is JsonValue value)
                {
                    return value.ToString();
                }
            }
            return null;
        }

        private async Task SyncAsync(Call call)
        {
            bool full = string.Equals(call.Query("type"), "full", StringComparison.OrdinalIgnoreCase);

            // POST sync/start with the device's sync id opens a run.
            if (call.Is("sync", "start") && call.Method == "POST")
            {
                var syncId = await ReadJsonAsync(call) as JsonObject;
                // Without an Id in the body a new one is made, so a run always has an id.
                var id = Text(syncId, "Id") ?? CrmStore.NewGuid();
                var session = _store.StartSync(id, Text(syncId, "DeviceId"), full, call.User.Name);
                await WriteJsonAsync(call, SyncConfiguration(session.ToJournalId));
                return;
            }

            // GET sync/start/{id} opens the next run of a known sync id.
            if (call.Is("sync", "start", "*") && call.Method == "GET")
            {
                var known = _store.GetSync(call.Rest[2]);
                // An unknown id still starts a run, with no device id.
                var session = _store.StartSync(call.Rest[2], known?.DeviceId, full, call.User.Name);
                await WriteJsonAsync(call, SyncConfiguration(session.ToJournalId));
                return;
            }

            // Every other sync path names a run in its second segment; an unknown run gives 404.
            var run = _store.GetSync(call.Segment(1));
            if (run == null)
            {
                NotFound(call);
                return;
            }

            if (call.Is("sync", "*", "operations", "*") || call.Is("sync", "*", "counteroperations", "*"))
            {
                // A section starting with "counter" reads the counter operations, any other the
                // operations.
                var operations = call.Rest[2].StartsWith("counter", StringComparison.OrdinalIgnoreCase) ? run.CounterOperations : run.Operations;
                const int pageSize = 100;
                // An unparseable page number gives 0, which Math.Max turns into page 1.
                int.TryParse(call.Rest[3], NumberStyles.Integer, CultureInfo.InvariantCulture, out int pageNumber);
                List<JsonObject> page;
                lock (_store.Lock)
                {
                    page = Page(operations, Math.Max(1, pageNumber), pageSize).Select(operation => (JsonObject)operation.DeepClone()).ToList();
                }
                await WriteJsonAsync(call, new JsonObject
                {
                    ["TotalPages"] = (operations.Count + pageSize - 1) / pageSize,
                    ["Operations"] = new JsonArray(page.Select(operation => (JsonNode)operation).ToArray()),
                    // This server keeps every record offline, as one data set (the records), within its limit.
                    ["Summary"] = new JsonObject { ["GlobalLimit"] = 5000, ["Sources"] = new JsonObject { ["favorites"] = new JsonObject { ["Count"] = _store.All(null).Count, ["Complete"] = true } } }
                });
                return;
            }

            if ((call.Is("sync", "*", "operation", "results") || call.Is("sync", "*", "counteroperation", "results")) && call.Method == "POST")
            {
                // The posted results are read but not looked at; the run is acknowledged for the
                // section named.
                await ReadJsonAsync(call);
                _store.AcknowledgeSync(run, call.Rest[2].StartsWith("counter", StringComparison.OrdinalIgnoreCase));
                call.Context.Response.StatusCode = (int)HttpStatusCode.OK;
                return;
            }

            if (call.Is("sync", "*", "changes") && call.Method == "POST")
            {
                var body = await ReadJsonAsync(call) as JsonObject;
                // A body without a changes array applies an empty list.
                _store.ApplySyncChanges(run, body?["changes"] as JsonArray ?? new JsonArray());
                call.Context.Response.StatusCode = (int)HttpStatusCode.OK;
                return;
            }

            NotFound(call);
        }

        #endregion
    }
}
