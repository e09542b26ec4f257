/*
 * Maps CraftyAppSettingValues to and from JSON through the EntityConverter base. WriteJson emits
 * apiVersion and then the properties map. ReadJson loads the whole object into a JObject first,
 * then fills the entity.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity.Crafty.Settings
{
    /// <summary>
    /// JSON of app setting values: {"apiVersion": "v1", "properties": {name: value}}. Values are
    /// read as plain strings, numbers and booleans; nested objects and arrays stay JSON tokens.
    /// </summary>
    public class CraftyAppSettingValuesConverter : EntityConverter<CraftyAppSettingValues>
    {
        protected override void WriteJson(JsonWriter writer, CraftyAppSettingValues entity, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("apiVersion");
            writer.WriteValue(entity.ApiVersion);
            writer.WritePropertyName("properties");
            // A null Properties is written as an empty object, so the output always carries a
            // "properties" object.
            serializer.Serialize(writer, entity.Properties ?? new Dictionary<string, object>());
            writer.WriteEndObject();
        }

        protected override CraftyAppSettingValues ReadJson(JsonReader reader, JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader, LoadSettings);
            var values = new CraftyAppSettingValues
            {
                ApiVersion = jObject.Value<string>("apiVersion")
            };
            // A missing or non-object "properties" adds no entries, so only apiVersion is read.
            if (jObject["properties"] is JObject properties)
            {
                foreach (var property in properties)
                {
                    // Unwrapping a JValue gives its plain value, so 3 becomes a long and "abc" a
                    // string.
                    values.Properties[property.Key] = property.Value is JValue jValue ? jValue.Value : property.Value;
                }
            }
            return values;
        }
    }
}
