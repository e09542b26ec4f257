/*
 * Converts dossier settings to and from JSON. Writing always emits both parts in a fixed order.
 * Reading accepts either part being absent or of the wrong JSON type, and keeps only entries of
 * the expected type. Mapping values go through the caller's serializer in both directions.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.DomainEntity.Settings;

namespace LorleRix.DomainEntity.Converters
{
    /// <summary>
    /// JSON of the dossier settings: {"availableObjectTypes": [name, ...], "mixedListMappings":
    /// {name: {keyword, plusInfo, sortDate, documentExtension}}}. Either part may be missing.
    /// </summary>
    public class DossierSettingsObjectConverter : EntityConverter<DossierSettingsObject>
    {
        protected override void WriteJson(JsonWriter writer, DossierSettingsObject entity, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("availableObjectTypes");
            writer.WriteStartArray();
            // Both collections are enumerated without a null check, so both must be set before
            // writing.
            foreach (var objectTypeName in entity.AvailableObjectTypes)
            {
                writer.WriteValue((string)objectTypeName);
            }
            writer.WriteEndArray();
            writer.WritePropertyName("mixedListMappings");
            writer.WriteStartObject();
            foreach (var mapping in entity.MixedListMappings)
            {
                writer.WritePropertyName((string)mapping.Key);
                // Each mapping value goes through the caller's serializer, so converters
                // registered on it apply; ReadJson reads them back with the same serializer.
                serializer.Serialize(writer, mapping.Value);
            }
            writer.WriteEndObject();
            writer.WriteEndObject();
        }

        protected override DossierSettingsObject ReadJson(JsonReader reader, JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader, LoadSettings);
            var settings = new DossierSettingsObject();

            // A missing or non-array value leaves AvailableObjectTypes as the new object sets it.
            // Non-string entries are dropped, so ["A", 3, null] gives just A.
            if (jObject["availableObjectTypes"] is JArray availableObjectTypes)
            {
                settings.AvailableObjectTypes = availableObjectTypes
                    .Where(token => token.Type == JTokenType.String)
                    .Select(token => (ObjectTypeName)token.Value<string>())
                    .ToList();
            }

            if (jObject["mixedListMappings"] is JObject mixedListMappings)
            {
                var mappings = new Dictionary<ObjectTypeName, MixedListMapping>();
                foreach (var mapping in mixedListMappings)
                {
                    // Non-object values are skipped, so {"A": {...}, "B": null} yields only the
                    // mapping for A.
                    if (mapping.Value is JObject mappingObject)
                    {
                        mappings[(ObjectTypeName)mapping.Key] = mappingObject.ToObject<MixedListMapping>(serializer);
                    }
                }
                // The dictionary replaces the property as a whole, so an empty mixedListMappings
                // object gives an empty dictionary.
                settings.MixedListMappings = mappings;
            }

            return settings;
        }
    }
}
