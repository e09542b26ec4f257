/*
 * Converts a SyncPermissionOwner to and from a flat JSON object with type, displayName,
 * emailAddress, invitationStatus, isRequired and guid. Enums are written with ToStringValue and
 * read back with ToEnumValue.
 */
using System;
using VelreRa.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.Converters
{
    public class SyncPermissionOwnerConverter : EntityConverter<SyncPermissionOwner>
    {
        protected override void WriteJson(JsonWriter writer, SyncPermissionOwner entity, JsonSerializer serializer)
        {
            // A missing Guid is written as an empty string rather than left out, so the written
            // object always has a guid property.
            var jObject = new JObject
            {
                ["type"] = entity.Type.ToStringValue(),
                ["displayName"] = entity.DisplayName,
                ["emailAddress"] = entity.EmailAddress,
                ["invitationStatus"] = entity.InvitationStatus.ToStringValue(),
                ["isRequired"] = entity.IsRequired,
                ["guid"] = entity.Guid?.ToString() ?? string.Empty,
            };
            serializer.Serialize(writer, jObject);
        }

        protected override SyncPermissionOwner ReadJson(JsonReader reader, JsonSerializer serializer)
        {
            JToken jObject = JToken.ReadFrom(reader);
            // The guid is read first. When the property is absent, null text is passed to
            // GUID.Parse, and its handling of that decides the result.
            GUID guid = GUID.Parse(jObject["guid"]?.Value<string>());
            var type = jObject.Value<string>("type").ToEnumValue<SyncPermissionOwnerType>();
            var displayName = jObject.Value<string>("displayName");
            var emailAddress = jObject.Value<string>("emailAddress");
            var invitationStatus = jObject.Value<string>("invitationStatus").ToEnumValue<InvitationStatus>();
            var isRequired = jObject.Value<bool>("isRequired");
            return new SyncPermissionOwner(guid, type, displayName, emailAddress, invitationStatus, isRequired);
        }
    }
}
