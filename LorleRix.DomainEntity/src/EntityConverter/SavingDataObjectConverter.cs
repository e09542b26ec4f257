/*
 * Writes a data object to JSON for saving and sends mainly what has changed: the dirty fields, the
 * permissions when they are dirty and non-empty, and the favourite flag when it changed.
 * foreignEditPermission is written every time. Reading throws, so the converter only writes.
 * Subclasses can add properties inside the fields object through SerializeAdditionalFields, and
 * after the standard properties through SerializeAdditionalInformation; both run while the
 * enclosing object is still open.
 */
using System;

using Newtonsoft.Json;

namespace LorleRix.DomainEntity.Converters
{
    public class SavingDataObjectConverter : JsonConverter
    {
        private readonly string _foreignEditPermission = "foreignEditPermission";
        private readonly string _isFavorite = "isFavorite";

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var xrmObject = (SavingDataObject) value;

            // The order of these calls fixes the order of properties in the output. Each helper
            // writes its own property names into the object opened here.
            writer.WriteStartObject();
            SerializeFields(writer, xrmObject, serializer);
            SerializePermissions(writer, xrmObject, serializer);
            SerializeForeignEditPermission(writer, xrmObject, serializer);
            SerializeIsFavorite(writer, xrmObject, serializer);
            SerializeAdditionalInformation(writer, xrmObject, serializer);
            writer.WriteEndObject();
        }

        protected virtual void SerializeAdditionalInformation(JsonWriter writer, SavingDataObject dataObject, JsonSerializer serializer)
        {
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            throw new NotSupportedException("Cannot deserialize SavingDataObject.");
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(SavingDataObject);
        }

        private void SerializeFields(JsonWriter writer, SavingDataObject dataObject, JsonSerializer serializer)
        {
            writer.WritePropertyName("fields");
            writer.WriteStartObject();
            // Only dirty fields are emitted, so an object with no dirty fields still writes an
            // empty fields object.
            foreach (var fieldName in dataObject.DirtyFieldNames)
            {
                writer.WritePropertyName((string) fieldName);
                // DateTime values are converted to UTC and written as a string with millisecond
                // precision and a literal Z. For example, a local 10:30:15.5 on a machine at UTC+2
                // ends in T08:30:15.500Z. A value whose Kind is Utc keeps its time.
                if (dataObject.GetField(fieldName) is DateTime)
                {
                    var asUtcDateTimeOffset = ((DateTimeOffset) (DateTime) dataObject.GetField(fieldName)).ToUniversalTime();
                    var serializedDateTime = asUtcDateTimeOffset.DateTime.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture);
                    serializer.Serialize(writer, serializedDateTime);
                }
                else
                {
                    serializer.Serialize(writer, dataObject.GetField(fieldName));
                }
            }

            // This runs before the fields object is closed, so a subclass's additional fields end
            // up beside the dirty fields.
            SerializeAdditionalFields(writer, dataObject, serializer);

            writer.WriteEndObject();
        }

        protected virtual void SerializeAdditionalFields(JsonWriter writer, SavingDataObject dataObject, JsonSerializer serializer)
        {
        }

        private static void SerializePermissions(JsonWriter writer, SavingDataObject dataObject, JsonSerializer serializer)
        {
            // When there are no permissions or they have not changed, the permissions property is
            // left out entirely rather than written as an empty array.
            if (dataObject.Permissions.Count == 0 || !dataObject.PermissionsAreDirty)
            {
                return;
            }

            writer.WritePropertyName("permissions");
            writer.WriteStartArray();
            foreach (var permission in dataObject.Permissions)
            {
                serializer.Serialize(writer, permission);
            }

            writer.WriteEndArray();
        }

        private void SerializeForeignEditPermission(JsonWriter writer, SavingDataObject xrmObject, JsonSerializer serializer)
        {
            writer.WritePropertyName(_foreignEditPermission);
            serializer.Serialize(writer, xrmObject.ForeignEditPermission);
        }

        private void SerializeIsFavorite(JsonWriter writer, SavingDataObject dataObject, JsonSerializer serializer)
        {
            // The favourite flag is sent only when it has changed.
            if (!dataObject.IsFavoriteDirty)
            {
                return;
            }

            writer.WritePropertyName(_isFavorite);
            serializer.Serialize(writer, dataObject.IsFavorite);
        }
    }
}
