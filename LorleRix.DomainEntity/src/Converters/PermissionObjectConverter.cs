/*
 * Converts permission objects to and from a JSON object whose common properties sit under
 * "fields". Subclasses supply the name of the id field and may add fields or top-level elements
 * through template hooks. Writing emits the common fields and then the subclass fields, and closes
 * "fields". It then writes the optional object-type permissions, the subclass elements and the
 * direct super groups. Reading follows the same order and fills a fresh object from
 * CreatePermissionObject. GroupConverter and ResourceConverter differ only in the id field name,
 * GID or OID, and leave every hook empty.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.Converters
{
    /// <summary>
    /// JSON of a user, group or resource: {"fields": {GGUID, oid, DISPLAYNAME, DESCRIPTION,
    /// DOMAINNAME, CLIENT, EMAILADDRESS, ...}, "GRANTEDFOREIGNEDITPERMISSIONTYPES": [...],
    /// "directSuperGroups": [...]}.
    /// </summary>
    public abstract class PermissionObjectConverter<T> : EntityConverter<T> where T : IPermissionObject
    {
        /// <summary>
        /// Property name inside "fields" under which Oid is both written and read.
        /// </summary>
        protected abstract string OidFieldName { get; }

        /// <summary>
        /// Called once per ReadJson to get the empty object that the reader fills in.
        /// </summary>
        protected abstract T CreatePermissionObject();

        /// <summary>
        /// Called while the "fields" object is still open, so it may write only property-value
        /// pairs that belong inside it.
        /// </summary>
        protected abstract void WriteTypeSpecificFields(T permissionObject, JsonWriter writer, JsonSerializer serializer);

        /// <summary>
        /// Called after "fields" is closed and before directSuperGroups, so its output lands at the
        /// top level of the outer object.
        /// </summary>
        protected abstract void WriteTypeSpecificElements(T permissionObject, JsonWriter writer, JsonSerializer serializer);

        /// <summary>
        /// Receives only the "fields" object, not the whole document.
        /// </summary>
        protected abstract void ReadTypeSpecificFields(T permissionObject, JObject jObject);

        /// <summary>
        /// Receives the whole document, after the common fields and the object-type permissions
        /// have been applied.
        /// </summary>
        protected abstract void ReadTypeSpecificElements(T permissionObject, JObject jObject);

        protected override void WriteJson(JsonWriter writer, T entity, JsonSerializer serializer)
        {
            writer.WriteStartObject();

            writer.WritePropertyName("fields");
            writer.WriteStartObject();
            writer.WritePropertyName("GGUID");
            // A null GGUID is written as JSON null rather than left out.
            serializer.Serialize(writer, entity.GGUID?.ToString());
            writer.WritePropertyName(OidFieldName);
            // Oid is written as a string, but ReadJson reads it with Value<int>, which converts a
            // numeric string such as "12" back to 12.
            serializer.Serialize(writer, entity.Oid.ToString());
            writer.WritePropertyName("DISPLAYNAME");
            serializer.Serialize(writer, entity.DisplayName);
            writer.WritePropertyName("DESCRIPTION");
            serializer.Serialize(writer, entity.Description);
            writer.WritePropertyName("DOMAINNAME");
            serializer.Serialize(writer, entity.DomainName);
            writer.WritePropertyName("CLIENT");
            serializer.Serialize(writer, entity.Client);
            writer.WritePropertyName("EMAILADDRESS");
            serializer.Serialize(writer, entity.EmailAddress);
            writer.WritePropertyName("ENABLED");
            serializer.Serialize(writer, entity.Enabled);
            // SUBTYPE is written only when set; a missing SUBTYPE reads back as null, so both
            // sides agree.
            if (entity.Subtype != null)
            {
                writer.WritePropertyName("SUBTYPE");
                serializer.Serialize(writer, entity.Subtype);
            }
            WriteTypeSpecificFields(entity, writer, serializer);
            writer.WriteEndObject();

            // A null list and an empty list are both left out, so on reading AddRightForObjectType
            // is not called for either.
            if (entity.ObjectTypePermissions != null && entity.ObjectTypePermissions.Any())
            {
                writer.WritePropertyName("GRANTEDFOREIGNEDITPERMISSIONTYPES");
                writer.WriteStartArray();
                foreach (var objectTypeName in entity.ObjectTypePermissions)
                {
                    writer.WriteValue((string)objectTypeName);
                }
                writer.WriteEndArray();
            }
            WriteTypeSpecificElements(entity, writer, serializer);
            // directSuperGroups is always written, as an empty array if there are none.
            WriteDirectSuperGroups(entity, writer);

            writer.WriteEndObject();
        }

        protected override T ReadJson(JsonReader reader, JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader, LoadSettings);
            // The "fields" object and its GGUID are required.
            var fields = jObject.Value<JObject>("fields");

            var permissionObject = CreatePermissionObject();
            // DESCRIPTION and CLIENT fall back to an empty string when missing or null; the other
            // string fields stay null.
            permissionObject.Description = fields.Value<string>("DESCRIPTION") ?? string.Empty;
            permissionObject.DisplayName = fields.Value<string>("DISPLAYNAME");
            permissionObject.GGUID = GUID.Parse(fields.Value<string>("GGUID"));
            permissionObject.DomainName = fields.Value<string>("DOMAINNAME");
            permissionObject.Client = fields.Value<string>("CLIENT") ?? string.Empty;
            permissionObject.EmailAddress = fields.Value<string>("EMAILADDRESS");
            permissionObject.Subtype = fields.Value<string>("SUBTYPE");
            // Oid and Enabled are assigned only when present and non-null; otherwise they keep
            // what CreatePermissionObject gave them.
            if (fields.TryGetValue(OidFieldName, out var oidToken) && oidToken.Type != JTokenType.Null)
            {
                permissionObject.Oid = oidToken.Value<int>();
            }
            if (fields.TryGetValue("ENABLED", out var enabledToken) && enabledToken.Type != JTokenType.Null)
            {
                permissionObject.Enabled = enabledToken.Value<bool>();
            }

            // Subclass fields are read after the common ones, so a subclass can overwrite them.
            ReadTypeSpecificFields(permissionObject, fields);

            if (jObject["GRANTEDFOREIGNEDITPERMISSIONTYPES"] is JArray objectTypePermissions)
            {
                permissionObject.AddRightForObjectType(objectTypePermissions.Select(token => (ObjectTypeName)token.Value<string>()).ToList());
            }
            ReadTypeSpecificElements(permissionObject, jObject);
            // A missing directSuperGroups gives a null array, which ReadDirectSuperGroups treats
            // as nothing to add.
            ReadDirectSuperGroups(permissionObject, jObject.Value<JArray>("directSuperGroups"));

            return permissionObject;
        }

        protected void ReadDirectSuperGroups(T permissionObject, JArray superGroupsJArray)
        {
            if (permissionObject == null || superGroupsJArray == null) return;

            // Entries are appended to the existing DirectSuperGroups list rather than replacing
            // it.
            permissionObject.DirectSuperGroups.AddRange(superGroupsJArray.Select(guidValue => new GUID(guidValue.Value<string>())));
        }

        protected void WriteDirectSuperGroups(T permissionObject, JsonWriter writer)
        {
            writer.WritePropertyName("directSuperGroups");
            writer.WriteStartArray();
            foreach (var directSuperGroup in permissionObject.DirectSuperGroups)
            {
                writer.WriteValue(directSuperGroup.ToString());
            }
            writer.WriteEndArray();
        }
    }

    public class GroupConverter : PermissionObjectConverter<GroupObject>
    {
        protected override string OidFieldName => "GID";

        protected override GroupObject CreatePermissionObject()
        {
            return new GroupObject();
        }

        /// <summary>
        /// Groups add nothing beyond the common properties, so all four hooks are empty.
        /// </summary>
        protected override void WriteTypeSpecificFields(GroupObject permissionObject, JsonWriter writer, JsonSerializer serializer)
        {
        }

        protected override void WriteTypeSpecificElements(GroupObject permissionObject, JsonWriter writer, JsonSerializer serializer)
        {
        }

        protected override void ReadTypeSpecificFields(GroupObject permissionObject, JObject jObject)
        {
        }

        protected override void ReadTypeSpecificElements(GroupObject permissionObject, JObject jObject)
        {
        }
    }

    public class ResourceConverter : PermissionObjectConverter<ResourceObject>
    {
        protected override string OidFieldName => "OID";

        protected override ResourceObject CreatePermissionObject()
        {
            return new ResourceObject();
        }

        protected override void WriteTypeSpecificFields(ResourceObject permissionObject, JsonWriter writer, JsonSerializer serializer)
        {
        }

        protected override void WriteTypeSpecificElements(ResourceObject permissionObject, JsonWriter writer, JsonSerializer serializer)
        {
        }

        protected override void ReadTypeSpecificFields(ResourceObject permissionObject, JObject jObject)
        {
        }

        protected override void ReadTypeSpecificElements(ResourceObject permissionObject, JObject jObject)
        {
        }
    }
}
