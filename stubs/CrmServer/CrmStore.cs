// Replacement of the CRM server for tests and local runs: the in-memory data of the server (users, records, links, files, journal, sync sessions), seeded from crm-seed.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace CrmServer
{
    public sealed class CrmRecord
    {
        public string ObjectType { get; set; }
        public string Guid { get; set; }
        public JsonObject Fields { get; set; }
        public int Version { get; set; }
        public int JournalId { get; set; }
        public byte[] File { get; set; }
        public string FileContentType { get; set; }

        /// <summary>
        /// The record's permissions (RIGHTOWNERGGUID, ACCESSRIGHT, ROLE), as the seed or the last save gave them; none when null.
        /// </summary>
        public JsonArray Permissions { get; set; }

        public string ETag => Version.ToString();

        /// <summary>
        /// The record's change journal as the journal endpoint gives it, newest first: one FIELD_CHANGE entry per changed field.
        /// </summary>
        public List<JsonObject> History { get; } = new List<JsonObject>();

        /// <summary>
        /// The user tags assigned to the record (type/{T}/{guid}/tags/user).
        /// </summary>
        public List<string> UserTags { get; } = new List<string>();

        /// <summary>
        /// The store's lock, taken while the record is written out, so that a concurrent update
        /// does not change the fields under the reader.
        /// </summary>
        public object SyncRoot { get; set; }

        /// <summary>
        /// The record as the client's data object converter reads it: objectType, fields (with
        /// GGUID) and the ETAG.
        /// </summary>
        public JsonObject ToJson(IEnumerable<string> onlyFields = null)
        {
            lock (SyncRoot ?? this)
            {
                return ToJsonLocked(onlyFields);
            }
        }

        private JsonObject ToJsonLocked(IEnumerable<string> onlyFields)
        {
            var fields = new JsonObject();
            foreach (var pair in Fields)
            {
                if (onlyFields == null || pair.Key == "GGUID" || onlyFields.Contains(pair.Key, StringComparer.OrdinalIgnoreCase))
                {
                    fields[pair.Key] = pair.Value?.DeepClone();
                }
            }

            var json = new JsonObject
            {
                ["objectType"] = ObjectType,
                ["fields"] = fields,
                ["ETAG"] = ETag,
                ["writable"] = true,
                ["maxJournalId"] = JournalId
            };
            if (Permissions != null)
            {
                json["permissions"] = Permissions.DeepClone();
            }
            return json;
        }
    }

    public sealed class CrmLink
    {
        public string Guid { get; set; }
        public string ObjectType1 { get; set; }
        public string Guid1 { get; set; }
        public string ObjectType2 { get; set; }
        public string Guid2 { get; set; }
        public string Attribute { get; set; }
        public string Role1 { get; set; }
        public string Role2 { get; set; }

        public bool Touches(string objectType, string guid)
        {
            return (Same(ObjectType1, objectType) && Same(Guid1, guid)) || (Same(ObjectType2, objectType) && Same(Guid2, guid));
        }

        private static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        public JsonObject ToJson()
        {
            return new JsonObject
            {
                ["fields"] = new JsonObject
                {
                    ["GGUID"] = Guid,
                    ["GGUID1"] = Guid1,
                    ["OBJECTTYPE1"] = ObjectType1,
                    ["GGUID2"] = Guid2,
                    ["OBJECTTYPE2"] = ObjectType2,
                    ["ATTRIBUTE"] = Attribute ?? string.Empty,
                    ["ROLE1"] = Role1,
                    ["ROLE2"] = Role2
                }
            };
        }
    }

    public sealed class CrmUser
    {
        public string Name { get; set; }
        public string Password { get; set; }
        public JsonObject Fields { get; set; }
        public List<string> PrivilegedOperations { get; set; } = new List<string>();
        public List<string> LicensedModules { get; set; } = new List<string>();
        public string Guid => Fields["GGUID"]?.GetValue<string>();
    }

    public sealed class CrmJournalEntry
    {
        public int Id { get; set; }
        public string ObjectType { get; set; }
        public string Guid { get; set; }
        public string Operation { get; set; }
    }

    /// <summary>
    /// One synchronization run of a device: the operations it is sent, the journal position they
    /// reach, and the results of the changes it uploaded (its counter operations).
    /// </summary>
    public sealed class CrmSyncSession
    {
        public string Id { get; set; }
        public string DeviceId { get; set; }
        public string UserName { get; set; }
        public int FromJournalId { get; set; }
        public int ToJournalId { get; set; }
        public List<JsonObject> Operations { get; set; } = new List<JsonObject>();
        public List<JsonObject> CounterOperations { get; set; } = new List<JsonObject>();
    }

    public sealed class CrmSession
    {
        public string Id { get; set; }
        public string UserName { get; set; }
        public DateTime FirstAccess { get; set; }
        public DateTime LastAccess { get; set; }
    }

    public sealed class CrmStore
    {
        /// <summary>
        /// The privilege that lets a user use the mobile apps. This server never grants it, so the
        /// app's licence check stays in force.
        /// </summary>
        private const string MobileAppsPrivilege = "ALLOWMOBILEAPPS";

        private readonly object _lock = new object();
        private readonly Dictionary<string, CrmRecord> _records = new Dictionary<string, CrmRecord>(StringComparer.OrdinalIgnoreCase);
        private readonly List<CrmLink> _links = new List<CrmLink>();
        private readonly List<CrmJournalEntry> _journal = new List<CrmJournalEntry>();
        private readonly Dictionary<string, CrmSyncSession> _syncSessions = new Dictionary<string, CrmSyncSession>();
        private readonly Dictionary<string, int> _deviceJournalIds = new Dictionary<string, int>();
        // The records a user marked as favourites (kept offline), as "user|TYPE/GUID".
        private readonly HashSet<string> _favorites = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, CrmSession> _sessions = new Dictionary<string, CrmSession>();
        private readonly Dictionary<string, List<string>> _recentlyUsed = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        private int _journalId;

        public JsonObject Seed { get; }
        public List<CrmUser> Users { get; } = new List<CrmUser>();
        public object Lock => _lock;

        public CrmStore(JsonObject seed)
        {
            Seed = seed;
            foreach (var holiday in (seed["holidays"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
            {
                FromToday(holiday);
            }
            foreach (var userJson in (seed["users"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
            {
                var user = new CrmUser
                {
                    Name = userJson["name"]?.GetValue<string>(),
                    Password = userJson["password"]?.GetValue<string>() ?? string.Empty,
                    Fields = (JsonObject)(userJson["fields"]?.DeepClone() ?? new JsonObject()),
                    PrivilegedOperations = Strings(userJson["privilegedOperations"])
                        .Where(privilege => !string.Equals(privilege, MobileAppsPrivilege, StringComparison.OrdinalIgnoreCase)).ToList(),
                    LicensedModules = Strings(userJson["licensedModules"]).ToList()
                };
                if (user.Fields["GGUID"] == null)
                {
                    user.Fields["GGUID"] = NewGuid();
                }
                Users.Add(user);
            }

            foreach (var recordJson in (seed["records"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
            {
                var fields = FromToday((JsonObject)(recordJson["fields"]?.DeepClone() ?? new JsonObject()));
                var record = Create(recordJson["objectType"]?.GetValue<string>(), fields);
                record.Permissions = recordJson["permissions"]?.DeepClone() as JsonArray;
                // A document's file is given as its text.
                if (recordJson["file"] != null)
                {
                    record.File = Encoding.UTF8.GetBytes(recordJson["file"].GetValue<string>());
                    record.FileContentType = recordJson["fileContentType"]?.GetValue<string>();
                    record.Fields["FILESIZE"] = record.File.Length;
                }
            }

            foreach (var linkJson in (seed["links"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
            {
                AddLink(linkJson["objectType1"]?.GetValue<string>(), linkJson["gguid1"]?.GetValue<string>(),
                    linkJson["objectType2"]?.GetValue<string>(), linkJson["gguid2"]?.GetValue<string>(),
                    linkJson["attribute"]?.GetValue<string>(), null, null);
            }
        }

        // A seed date may count from the day the replacement starts: "today+1T09:00:00Z" is tomorrow at 09:00 UTC.
        private static JsonObject FromToday(JsonObject fields)
        {
            foreach (var field in fields.ToList())
            {
                if (field.Value is JsonValue value && value.TryGetValue<string>(out var text) && Regex.Match(text, @"^today([+-]\d+)?(T.*)$") is { Success: true } match)
                {
                    fields[field.Key] = DateTime.UtcNow.Date.AddDays(match.Groups[1].Success ? int.Parse(match.Groups[1].Value) : 0).ToString("yyyy-MM-dd") + match.Groups[2].Value;
                }
            }
            return fields;
        }

        public static CrmStore Load(string seedPath)
        {
            return new CrmStore((JsonObject)JsonNode.Parse(File.ReadAllText(seedPath, Encoding.UTF8)));
        }

        public static string NewGuid() => System.Guid.NewGuid().ToString("N").ToUpperInvariant();

        private static IEnumerable<string> Strings(JsonNode node)
        {
            return (node as JsonArray ?? new JsonArray()).Select(item => item?.GetValue<string>()).Where(item => item != null);
        }

        public CrmUser FindUser(string name, string password)
        {
            return Users.FirstOrDefault(user => string.Equals(user.Name, name, StringComparison.OrdinalIgnoreCase) && user.Password == password);
        }

        #region Sessions

        public CrmSession TouchSession(string sessionId, string userName)
        {
            lock (_lock)
            {
                if (sessionId == null || !_sessions.TryGetValue(sessionId, out var session) || session.UserName != userName)
                {
                    session = new CrmSession { Id = NewGuid(), UserName = userName, FirstAccess = DateTime.UtcNow };
                    _sessions[session.Id] = session;
                }
                session.LastAccess = DateTime.UtcNow;
                return session;
            }
        }

        public List<CrmSession> GetSessions(string userName)
        {
            lock (_lock)
            {
                return _sessions.Values.Where(session => session.UserName == userName).OrderBy(session => session.FirstAccess).ToList();
            }
        }

        public bool EndSession(string userName, string sessionId)
        {
            lock (_lock)
            {
                if (sessionId == null)
                {
                    foreach (var session in GetSessions(userName))
                    {
                        _sessions.Remove(session.Id);
                    }
                    return true;
                }
                return _sessions.TryGetValue(sessionId, out var found) && found.UserName == userName && _sessions.Remove(sessionId);
            }
        }

        #endregion

        #region Records

        private static string Key(string objectType, string guid) => objectType + "/" + guid;

        private void Journal(CrmRecord record, string operation)
        {
            _journalId++;
            record.JournalId = _journalId;
            _journal.Add(new CrmJournalEntry { Id = _journalId, ObjectType = record.ObjectType, Guid = record.Guid, Operation = operation });
        }

        public int MaxJournalId
        {
            get { lock (_lock) { return _journalId; } }
        }

        public CrmRecord Create(string objectType, JsonObject fields)
        {
            lock (_lock)
            {
                objectType = objectType.ToUpperInvariant();
                var guid = fields["GGUID"]?.GetValue<string>();
                if (string.IsNullOrEmpty(guid) || _records.ContainsKey(Key(objectType, guid)))
                {
                    guid = NewGuid();
                }
                fields["GGUID"] = guid;
                var record = new CrmRecord { ObjectType = objectType, Guid = guid, Fields = fields, Version = 1, SyncRoot = _lock };
                KeepDuration(record);
                _records[Key(objectType, guid)] = record;
                Journal(record, "Create");
                return record;
            }
        }

        // An appointment keeps its DURATION, END_DT - START_DT in days as the client reads it, whenever it is saved.
        private static void KeepDuration(CrmRecord record)
        {
            if (record.ObjectType == "APPOINTMENT"
                && DateTimeOffset.TryParse(record.Fields["START_DT"]?.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var start)
                && DateTimeOffset.TryParse(record.Fields["END_DT"]?.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var end))
            {
                record.Fields["DURATION"] = (end - start).TotalDays;
            }
        }

        public CrmRecord Get(string objectType, string guid)
        {
            lock (_lock)
            {
                return _records.TryGetValue(Key(objectType, guid), out var record) ? record : null;
            }
        }

        /// <summary>
        /// Merges the given fields into the stored record and gives it a new version; the GGUID
        /// stays the stored one.
        /// </summary>
        public CrmRecord Update(CrmRecord record, JsonObject fields, CrmUser user = null)
        {
            lock (_lock)
            {
                foreach (var pair in fields.ToList())
                {
                    if (!string.Equals(pair.Key, "GGUID", StringComparison.OrdinalIgnoreCase))
                    {
                        var oldValue = record.Fields[pair.Key];
                        if (user != null && !JsonNode.DeepEquals(oldValue, pair.Value))
                        {
                            var field = Seed["metadata"]?[record.ObjectType]?["fields"]?[pair.Key];
                            var type = field?["type"]?.GetValue<string>() ?? "STRING";
                            record.History.Insert(0, new JsonObject
                            {
                                ["type"] = "FIELD_CHANGE", ["id"] = _journalId + 1, ["updateUser"] = user.Name, ["updateUserGuid"] = user.Guid,
                                ["updateTimestamp"] = DateTime.UtcNow.ToString("o"),
                                ["details"] = new JsonObject
                                {
                                    ["name"] = pair.Key, ["displayName"] = field?["displayname"]?.GetValue<string>() ?? pair.Key,
                                    ["oldValue"] = new JsonObject { ["type"] = type, ["value"] = oldValue?.DeepClone() },
                                    ["newValue"] = new JsonObject { ["type"] = type, ["value"] = pair.Value?.DeepClone() }
                                }
                            });
                        }
                        record.Fields[pair.Key] = pair.Value?.DeepClone();
                    }
                }
                // A contact person kept synchronized with its company (the primary organisation) takes the company's
                // synchronized fields (the seed's "addressFieldRelations").
                if (record.ObjectType == "ADDRESS" && record.Fields["GWKEEPCONTACTSYNCHRON"]?.ToString() is "true" or "1"
                    && Get("ADDRESS", record.Fields["PRIMARYORGANISATION"]?.ToString() ?? string.Empty) is CrmRecord company)
                {
                    foreach (var relation in (Seed["addressFieldRelations"] as JsonArray ?? new JsonArray()).Where(relation => (bool?)relation["synchronized"] == true))
                    {
                        record.Fields[(string)relation["fieldName"]] = company.Fields[(string)relation["fieldName"]]?.DeepClone();
                    }
                }
                KeepDuration(record);
                record.Version++;
                Journal(record, "Update");
                return record;
            }
        }

        public void SetFile(CrmRecord record, byte[] content, string contentType)
        {
            lock (_lock)
            {
                record.File = content;
                record.FileContentType = contentType;
                record.Fields["FILESIZE"] = content.Length;
                // A stored file makes an archive document (the client keeps TYPE read-only when it uploads the file after the record).
                record.Fields["TYPE"] = "ARCHIVE";
                record.Version++;
                Journal(record, "Update");
            }
        }

        public bool Delete(string objectType, string guid)
        {
            lock (_lock)
            {
                if (!_records.TryGetValue(Key(objectType, guid), out var record))
                {
                    return false;
                }
                _records.Remove(Key(objectType, guid));
                _links.RemoveAll(link => link.Touches(objectType, guid));
                Journal(record, "Delete");
                return true;
            }
        }

        public List<CrmRecord> All(string objectType)
        {
            lock (_lock)
            {
                return _records.Values.Where(record => objectType == null || string.Equals(record.ObjectType, objectType, StringComparison.OrdinalIgnoreCase)).ToList();
            }
        }

        public void MarkRecentlyUsed(string userName, CrmRecord record)
        {
            lock (_lock)
            {
                if (!_recentlyUsed.TryGetValue(userName, out var list))
                {
                    _recentlyUsed[userName] = list = new List<string>();
                }
                list.Remove(Key(record.ObjectType, record.Guid));
                list.Insert(0, Key(record.ObjectType, record.Guid));
            }
        }

        public List<CrmRecord> RecentlyUsed(string userName, string objectType)
        {
            lock (_lock)
            {
                if (!_recentlyUsed.TryGetValue(userName, out var list))
                {
                    return new List<CrmRecord>();
                }
                return list.Select(key => _records.TryGetValue(key, out var record) ? record : null)
                    .Where(record => record != null && string.Equals(record.ObjectType, objectType, StringComparison.OrdinalIgnoreCase)).ToList();
            }
        }

        #endregion

        #region Links

        public CrmLink AddLink(string objectType1, string guid1, string objectType2, string guid2, string attribute, string role1, string role2)
        {
            lock (_lock)
            {
                var link = new CrmLink
                {
                    Guid = NewGuid(),
                    ObjectType1 = objectType1?.ToUpperInvariant(),
                    Guid1 = guid1,
                    ObjectType2 = objectType2?.ToUpperInvariant(),
                    Guid2 = guid2,
                    Attribute = attribute,
                    Role1 = role1,
                    Role2 = role2
                };
                _links.Add(link);
                return link;
            }
        }

        public List<CrmLink> Links(string objectType, string guid)
        {
            lock (_lock)
            {
                return _links.Where(link => link.Touches(objectType, guid)).ToList();
            }
        }

        public bool RemoveLink(string objectType1, string guid1, string objectType2, string guid2, string attribute)
        {
            lock (_lock)
            {
                return _links.RemoveAll(link => link.Touches(objectType1, guid1) && link.Touches(objectType2, guid2)
                                                && string.Equals(link.Attribute ?? string.Empty, attribute, StringComparison.OrdinalIgnoreCase)) > 0;
            }
        }

        #endregion

        #region App settings

        private readonly Dictionary<string, JsonObject> _appSettings = new Dictionary<string, JsonObject>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The stored properties of an app in a scope: "global", or "user" for the given user.
        /// </summary>
        private static string SettingsKey(string appId, string scope, string userName) =>
            appId + "/" + (string.Equals(scope, "user", StringComparison.OrdinalIgnoreCase) ? "user/" + userName : "global");

        public JsonObject GetAppSettings(string appId, string scope, string userName)
        {
            lock (_lock)
            {
                return _appSettings.TryGetValue(SettingsKey(appId, scope, userName), out var properties) ? (JsonObject)properties.DeepClone() : new JsonObject();
            }
        }

        /// <summary>
        /// Replaces the properties (replace) or adds them to the stored ones and drops the named
        /// ones (extend).
        /// </summary>
        public void SetAppSettings(string appId, string scope, string userName, JsonObject properties, bool replace, IEnumerable<string> removed)
        {
            lock (_lock)
            {
                var key = SettingsKey(appId, scope, userName);
                if (replace || !_appSettings.TryGetValue(key, out var stored))
                {
                    _appSettings[key] = stored = new JsonObject();
                }
                foreach (var pair in properties)
                {
                    stored[pair.Key] = pair.Value?.DeepClone();
                }
                foreach (var name in removed ?? Enumerable.Empty<string>())
                {
                    stored.Remove(name);
                }
            }
        }

        #endregion

        #region Synchronization

        /// <summary>
        /// Opens a sync run for a device. A full ("init") run sends every record; any other run
        /// sends the records changed since the journal position the device last acknowledged.
        /// </summary>
        public CrmSyncSession StartSync(string syncId, string deviceId, bool full, string userName)
        {
            lock (_lock)
            {
                deviceId = deviceId ?? syncId;
                _deviceJournalIds.TryGetValue(deviceId, out int fromJournalId);
                if (full)
                {
                    fromJournalId = 0;
                }

                var session = new CrmSyncSession { Id = syncId, DeviceId = deviceId, UserName = userName, FromJournalId = fromJournalId, ToJournalId = _journalId };
                var lastEntries = _journal.Where(entry => entry.Id > fromJournalId)
                    .GroupBy(entry => Key(entry.ObjectType, entry.Guid))
                    .Select(group => group.Last())
                    .OrderBy(entry => entry.Id);
                foreach (var entry in lastEntries)
                {
                    _records.TryGetValue(Key(entry.ObjectType, entry.Guid), out var record);
                    // Whether the device already holds the record from an earlier run.
                    var known = _journal.Any(e => e.Id <= fromJournalId && e.ObjectType == entry.ObjectType && e.Guid == entry.Guid);
                    if (record == null && !known)
                    {
                        // Created and deleted again since the device's last run: nothing to tell.
                        continue;
                    }

                    var operation = record == null ? "Delete" : (known ? "Update" : "Create");
                    session.Operations.Add(CreateOperation(operation, entry.ObjectType, entry.Guid, record, IsFavorite(userName, entry.ObjectType, entry.Guid)));
                }

                _syncSessions[syncId] = session;
                return session;
            }
        }

        private static JsonObject CreateOperation(string operation, string objectType, string guid, CrmRecord record, bool favorite = false)
        {
            var json = new JsonObject
            {
                ["operation"] = operation,
                ["operationType"] = "DATAOBJECT",
                ["OperationId"] = NewGuid(),
                ["RecordId"] = guid,
                ["objectType"] = objectType,
                ["Checksum"] = record?.ETag
            };
            if (record != null)
            {
                json["DataObject"] = record.ToJson();
                json["DataObject"]["isFavorite"] = favorite;
            }
            return json;
        }

        public bool IsFavorite(string userName, string objectType, string guid)
        {
            lock (_lock)
            {
                return _favorites.Contains(userName + "|" + Key(objectType, guid));
            }
        }

        public CrmSyncSession GetSync(string syncId)
        {
            lock (_lock)
            {
                return syncId != null && _syncSessions.TryGetValue(syncId, out var session) ? session : null;
            }
        }

        /// <summary>
        /// The device has applied the run's operations: its journal position moves to the one the
        /// run reached.
        /// </summary>
        public void AcknowledgeSync(CrmSyncSession session, bool counterOperations)
        {
            lock (_lock)
            {
                if (counterOperations)
                {
                    session.CounterOperations.Clear();
                    return;
                }
                _deviceJournalIds[session.DeviceId] = session.ToJournalId;
                session.Operations.Clear();
            }
        }

        /// <summary>
        /// Applies the changes a device uploaded: a data object with a known GGUID updates it, one
        /// without creates it, a change marked deleted removes it; "IsFavorite" marks or unmarks the
        /// record for the device. Each applied change comes back as a counter operation with the
        /// stored record.
        /// </summary>
        public void ApplySyncChanges(CrmSyncSession session, JsonArray changes)
        {
            lock (_lock)
            {
                foreach (var change in changes.OfType<JsonObject>())
                {
                    var deleted = change["Deleted"]?.GetValue<bool>() ?? change["deleted"]?.GetValue<bool>() ?? false;
                    if (deleted)
                    {
                        var deleteType = change["objectType"]?.GetValue<string>();
                        var deleteGuid = (change["Guid"] ?? change["guid"])?.GetValue<string>();
                        if (deleteType != null && deleteGuid != null && Delete(deleteType, deleteGuid))
                        {
                            session.CounterOperations.Add(CreateOperation("Delete", deleteType.ToUpperInvariant(), deleteGuid, null));
                        }
                        continue;
                    }

                    if (!(change["dataObject"] is JsonObject dataObject))
                    {
                        continue;
                    }

                    var objectType = dataObject["objectType"]?.GetValue<string>();
                    // The client sends the changed fields as "Fields" and the record's id as "Guid".
                    var fields = (dataObject["fields"] ?? dataObject["Fields"])?.DeepClone() as JsonObject ?? new JsonObject();
                    var guid = fields["GGUID"]?.GetValue<string>() ?? (dataObject["GGUID"] ?? dataObject["gguid"] ?? dataObject["Guid"])?.GetValue<string>();
                    if (objectType == null)
                    {
                        continue;
                    }

                    var existing = guid == null ? null : Get(objectType, guid);
                    if (existing == null && guid != null)
                    {
                        // A record created on the device keeps the id the device gave it.
                        fields["GGUID"] = guid;
                    }
                    var stored = existing != null ? Update(existing, fields) : Create(objectType, fields);
                    var favoriteKey = session.UserName + "|" + Key(stored.ObjectType, stored.Guid);
                    if (dataObject["IsFavorite"] is JsonValue favorite)
                    {
                        if (favorite.GetValue<bool>())
                        {
                            _favorites.Add(favoriteKey);
                        }
                        else
                        {
                            _favorites.Remove(favoriteKey);
                        }
                    }
                    session.CounterOperations.Add(CreateOperation(existing != null ? "Update" : "Create", stored.ObjectType, stored.Guid, stored, _favorites.Contains(favoriteKey)));
                }
            }
        }

        #endregion
    }
}
