/*
 * Maps a SyncPermission to a JSON object with organizer and participant-editing flags, an access
 * right, ICalUid and an optional externalOwners array, and reads that shape back. Input that is
 * not a JSON object, such as null, reads as a null permission.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.Converters
{
    public class SyncPermissionConverter : EntityConverter<SyncPermission>
    {

        protected override void WriteJson(JsonWriter writer, SyncPermission entity, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("isOrganizer");
            writer.WriteValue(entity.IsOrganizer);
            writer.WritePropertyName("isParticipantEditingAllowed");
            writer.WriteValue(entity.IsParticipantEditingAllowed);
            writer.WritePropertyName("accessRight");
            writer.WriteValue(entity.AccessRight);
            writer.WritePropertyName("ICalUid");
            writer.WriteValue(entity.ICalUid);
            // The owners property is left out when there are no owners. The reader maps an absent
            // array to an empty list, so null and empty owners both read back as empty.
            if (entity.ExternalOwners != null && entity.ExternalOwners.Any())
            {
                writer.WritePropertyName("externalOwners");
                serializer.Serialize(writer, JArray.FromObject(entity.ExternalOwners));
            }
            writer.WriteEndObject();
        }

        protected override SyncPermission ReadJson(JsonReader reader, JsonSerializer serializer)
        {
            JToken root = JToken.ReadFrom(reader);
            if (!(root is JObject))
            {
                return null;
            }
            // The reader expects an integer "accessRight" and casts it to PermissionRight. The
            // constructor takes its arguments in a different order than the properties are
            // written: access right, owners, ICalUid, then the two flags.
            return new SyncPermission(
                  (PermissionRight)root.Value<int>("accessRight"),
                  ReadOwners(root.Value<JArray>("externalOwners")),
                  root.Value<string>("ICalUid"),
                  root.Value<bool>("isOrganizer"),
                  root.Value<bool>("isParticipantEditingAllowed"));
        }

        private IReadOnlyList<SyncPermissionOwner> ReadOwners(JArray syncPermissionOwnersJson)
        {
            if (syncPermissionOwnersJson == null)
            {
                return Array.Empty<SyncPermissionOwner>();
            }
            // Each owner is deserialized with the default ToObject settings, and entries that come
            // out null are dropped.
            return syncPermissionOwnersJson
               .Select(ownerJson => ownerJson.ToObject<SyncPermissionOwner>())
               .Where(owner => owner != null)
               .ToArray();
        }
    }
}
