/*
 * Converts IDataObject to and from JSON on top of XrmObjectConverterBase. On read, the base builds
 * the object through CreateXrmObject, which takes the type name from the JSON. The converter then
 * adds writability, the journal id, the ETag, permission owners, sync permissions, the foreign
 * edit permission and the favorite flag. On write, it emits the type name, the foreign edit
 * permission, any fields added by a subclass, the regular fields, and then permissions and sync
 * permissions when they are set.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.Converters
{
    public class DataObjectConverter : XrmObjectConverterBase<IDataObject>
    {
        /// <summary>
        /// The same key is used for reading and writing, so the property round-trips under one
        /// name.
        /// </summary>
        private readonly string _foreignEditPermission = "foreignEditPermission";

        protected override IDataObject CreateXrmObject(JObject jObject)
        {
            // because of delete and update we have to check for the objectType
            var objectTypeName = Helper.GetObjectTypeName(jObject);

            return new DataObject(objectTypeName);
        }

        public override IDataObject XrmObjectFromJObject(JObject jObject)
        {
            var dataObject = base.XrmObjectFromJObject(jObject);

            // A missing "writable" key reads as the default, false.
            dataObject.Writable = jObject.Value<bool>("writable");

            var jMaxJournalId = jObject.GetValue("maxJournalId");
            // An absent key gives a null MaxJournalId, which keeps "not sent" separate from a
            // journal id of 0.
            dataObject.MaxJournalId = jMaxJournalId == null ? (int?) null : jObject.Value<int>("maxJournalId");

            // "ETAG" takes precedence over "checksum". For example, {"checksum":"abc"} with no
            // ETAG sets the ETag to "abc", while empty values leave the existing ETag unchanged.
            SetETag(jObject, dataObject);
            SetPermissionOwners(jObject, dataObject);

            dataObject.SyncPermission = jObject["syncRecordPermissions"]?.ToObject<SyncPermission>();

            // A missing key reads as 0 here; the check below then replaces that value when
            // possible.
            dataObject.ForeignEditPermission = jObject.Value<int>(_foreignEditPermission);

            // The field value is used only when the key is absent altogether, so an explicit 0 in
            // the JSON is kept.
            if (jObject[_foreignEditPermission] == null && dataObject.Fields.ContainsKey((FieldName) "FOREIGNEDITPERMISSION"))
            {
                dataObject.ForeignEditPermission = dataObject.GetField<int>((FieldName) "FOREIGNEDITPERMISSION");
            }

            return dataObject;
        }

        protected override void FillAdditionalProperties(JObject jObject, IDataObject xrmObject)
        {
            base.FillAdditionalProperties(jObject, xrmObject);

            // The base properties are filled first, and a missing "isFavorite" key gives false.
            xrmObject.IsFavorite = jObject.Value<bool>("isFavorite");
        }

        private static void SetPermissionOwners(JObject jObject, IDataObject dataObject)
        {
            var jPermissions = jObject["permissions"];
            var permissions = jPermissions?.ToObject<Permission[]>();

            // When no permissions are sent, the object's existing permission list is left as it
            // is.
            if (permissions == null)
            {
                return;
            }

            dataObject.Permissions.Replace(permissions);
        }

        private static void SetETag(JObject jObject, IDataObject dataObject)
        {
            // The null-coalescing operator falls back to "checksum" only when "ETAG" is absent or
            // null.
            var etag = jObject.Value<string>("ETAG") ?? jObject.Value<string>("checksum");

            if (!string.IsNullOrEmpty(etag))
            {
                dataObject.ETag = etag;
            }
        }

        protected override void WriteJson(JsonWriter writer, IDataObject entity, JsonSerializer serializer)
        {
            writer.WriteStartObject();

            SerializeObjectTypeName(writer, entity, serializer);

            // The foreign edit permission is always written, even when it is 0, so the reader
            // never needs the field fallback for objects this writer produced.
            SerializeForeignEditPermission(writer, entity, serializer);

            SerializeAdditionalFields(writer, entity, serializer);

            SerializeFields(writer, entity, serializer);

            // Permissions are written as an array built with JArray.FromObject, which is the shape
            // SetPermissionOwners reads back as Permission[].
            if (entity.Permissions != null)
            {
                writer.WritePropertyName("permissions");
                serializer.Serialize(writer, JArray.FromObject(entity.Permissions));
            }

            if (entity.SyncPermission != null)
            {
                writer.WritePropertyName("syncRecordPermissions");
                serializer.Serialize(writer, entity.SyncPermission);
            }

            writer.WriteEndObject();
        }

        private void SerializeForeignEditPermission(JsonWriter writer, IDataObject xrmObject, JsonSerializer serializer)
        {
            writer.WritePropertyName(_foreignEditPermission);
            serializer.Serialize(writer, xrmObject.ForeignEditPermission);
        }

        /// <summary>
        /// This hook does nothing here. Subclasses can override it to write extra properties, which
        /// appear before the regular fields.
        /// </summary>
        protected virtual void SerializeAdditionalFields(JsonWriter writer, IDataObject dataObject, JsonSerializer serializer)
        {
        }
    }
}
