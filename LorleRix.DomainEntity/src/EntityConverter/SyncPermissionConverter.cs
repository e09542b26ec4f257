/*
 * Converts a SyncPermission to and from a JSON object with organizer and editing flags, the access
 * right, the ICalUid and an "externalOwners" array. Owners are written with JArray.FromObject and
 * read back one by one with ToObject<ISyncPermissionOwner>, dropping any that come back null. Both
 * of those calls use a default JsonSerializer rather than the one passed in. A JSON null reads
 * back as a null permission.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.DomainEntity.Schema;

namespace LorleRix.DomainEntity.EntityConverter
{
    /// <summary>
    /// Converts a <see cref="SyncPermission"/> to a <see cref="SyncPermission"/> and vice versa.
    /// </summary>
    public class SyncPermissionConverter : JsonConverter
    {
		/// <internalRef/>
		/// <seealso cref="JsonConverter.WriteJson"/>
		public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
		{
			// The cast throws for a non-SyncPermission value; a permission without owners writes
			// null.
			var syncPermission = (SyncPermission)value!;
			if (syncPermission?.SyncPermissionOwner == null)
            {
                writer.WriteNull();
                return;
            }

            writer.WriteStartObject();
            writer.WritePropertyName("isOrganizer");
            writer.WriteValue(syncPermission.IsOrganizer);
            writer.WritePropertyName("isParticipantEditingAllowed");
            writer.WriteValue(syncPermission.IsParticipantEditingAllowed);
            writer.WritePropertyName("accessRight");
            // ReadJson expects an integer under "accessRight" and casts it to Permission.Right.
            writer.WriteValue(syncPermission.AccessRight);
            writer.WritePropertyName("ICalUid");
            writer.WriteValue(syncPermission.ICalUid);
            writer.WritePropertyName("externalOwners");
            // The owners are first turned into a JArray, which the passed serializer then writes
            // out.
            serializer.Serialize(writer, JArray.FromObject(syncPermission.SyncPermissionOwner));
            writer.WriteEndObject();
		}

		/// <internalRef/>
		/// <seealso cref="JsonConverter.ReadJson"/>
		public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
		{
			// A JSON null arrives as a JValue rather than null, so its token type is checked as well.
			var accessRights = JToken.ReadFrom(reader);
			if (accessRights == null || accessRights.Type == JTokenType.Null)
            {
                return null;
            }

            // Value<bool> and Value<int> return their defaults for a missing property. So absent
            // flags read as false, and an absent "accessRight" reads as 0, which is then cast to
            // Permission.Right.
            var syncPermission = new SyncPermission
            {
                IsOrganizer = accessRights.Value<bool>("isOrganizer"),
                IsParticipantEditingAllowed = accessRights.Value<bool>("isParticipantEditingAllowed"),
                AccessRight = (Permission.Right)accessRights.Value<int>("accessRight"),
                ICalUid = accessRights.Value<string>("ICalUid"),
                SyncPermissionOwner = this.ConvertSyncPermissionOwners(accessRights.Value<JArray>("externalOwners")),
            };

			return syncPermission;
		}

		private ObservableCollection<ISyncPermissionOwner> ConvertSyncPermissionOwners(JArray? syncPermissionOwnersJson)
        {
            // A missing "externalOwners" array gives an empty collection rather than null, so a
            // read permission always has an owner collection.
            if (syncPermissionOwnersJson == null)
            {
                return new ObservableCollection<ISyncPermissionOwner>();
            }

            // Owners keep their array order, and entries that deserialize to null are filtered
            // out.
            return new ObservableCollection<ISyncPermissionOwner>(syncPermissionOwnersJson.Select(syncPermissionOwnerJson => syncPermissionOwnerJson.ToObject<ISyncPermissionOwner>()).Where(syncPermissionOwner => syncPermissionOwner != null));
        }

		/// <internalRef/>
		/// <seealso cref="JsonConverter.CanConvert"/>
		public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(SyncPermission);
        }
    }
}
