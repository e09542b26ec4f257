/*
 * Converts sync permission owners to and from a flat JSON object with guid, type, displayName,
 * emailAddress, invitationStatus and isRequired. Enum values are sent as strings through
 * ToStringValue and read back through ToEnumValue. On reading, the type picks the class: User
 * owners become an InternalSyncPermissionOwner that keeps the guid, and every other type becomes a
 * SyncPermissionOwner without one.
 */
using System;
using VelreRa.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.EntityConverter
{
    /// <summary>
    /// Converts an <see cref="ISyncPermissionOwner"/> to <see cref="JObject"/> and vice versa.
    /// </summary>
    public class SyncPermissionOwnerConverter : JsonConverter
	{
		/// <internalRef/>
		/// <seealso cref="JsonConverter.WriteJson"/>
		public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
        {
            var syncPermissionOwner = (ISyncPermissionOwner)value!;
            var jsonValue = new JObject
            {
                ["guid"] = syncPermissionOwner.Guid?.ToString() ?? "",
                ["type"] = syncPermissionOwner.Type.ToStringValue(),
                ["displayName"] = syncPermissionOwner.DisplayName,
                ["emailAddress"] = syncPermissionOwner.EmailAddress,
                ["invitationStatus"] = syncPermissionOwner.InvitationStatus.ToStringValue(),
                ["isRequired"] = syncPermissionOwner.IsRequired
            };
            // The prepared JObject is written out by the serializer.
            serializer.Serialize(writer, jsonValue);
        }

		/// <internalRef/>
		/// <seealso cref="JsonConverter.ReadJson"/>
		public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
		{
			var tokenFromReader = JToken.ReadFrom(reader);
			// "type" and "invitationStatus" are required, and a missing one fails here.
			var type = tokenFromReader.Value<string>("type")!.ToEnumValue<SyncPermissionOwnerType>();
			string? displayName = tokenFromReader.Value<string>("displayName");
			string? emailAddress = tokenFromReader.Value<string>("emailAddress");
			var invitationStatus = tokenFromReader.Value<string>("invitationStatus")!.ToEnumValue<InvitationStatus>();
			bool isRequired = tokenFromReader.Value<bool>("isRequired");

			if (type == SyncPermissionOwnerType.User)
			{
				// The guid is read only for User owners; for other types it is ignored even when
				// present.
				var containerGuid = tokenFromReader["guid"].ToObject<GUID>();
				return new InternalSyncPermissionOwner(containerGuid, displayName!, emailAddress!, invitationStatus, isRequired);
			}

			return new SyncPermissionOwner(type, displayName!, emailAddress!, invitationStatus, isRequired);
		}

		/// <internalRef/>
		/// <seealso cref="JsonConverter.CanConvert"/>
		public override bool CanConvert(Type objectType)
        {
            // Matches the interface and both concrete classes, so the converter applies whichever
            // of them is the declared type.
            return objectType == typeof(ISyncPermissionOwner) || objectType == typeof(SyncPermissionOwner) || objectType == typeof(InternalSyncPermissionOwner);
        }
    }
}
