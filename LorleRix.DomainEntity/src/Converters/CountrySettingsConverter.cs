/*
 * Maps CountrySettingsObject to and from a flat JSON object of country code to country name.
 * WriteJson writes one property per key/value pair of the entity. ReadJson copies every property
 * back into a string dictionary, and non-string values become their JSON text.
 */
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using LorleRix.DomainEntity.Settings;

namespace LorleRix.DomainEntity.Converters
{
    public class CountrySettingsConverter : EntityConverter<CountrySettingsObject>
    {
        protected override void WriteJson(JsonWriter writer, CountrySettingsObject entity, JsonSerializer serializer)
        {
            writer.WriteStartObject();

            foreach (var setting in entity)
            {
                writer.WritePropertyName(setting.Key);
                writer.WriteValue(setting.Value);
            }

            writer.WriteEndObject();

            // Flush pushes any buffered output through to the underlying writer once the object is
            // closed.
            writer.Flush();
        }

        protected override CountrySettingsObject ReadJson(JsonReader reader, JsonSerializer serializer)
        {
            var loadSettings = EntityConverter.LoadSettings;
            var jObject = JObject.Load(reader, loadSettings);

            var settings = new Dictionary<string, string>();

            // Enumerating a JObject yields property name and value pairs in document order.
            foreach (var item in jObject)
            {
                var countryCode = item.Key;
                var countryName = item.Value;

                // A JSON null value is a token rather than a C# null, so it passes this check and
                // is stored as an empty string.
                if (countryCode != null && countryName != null)
                {
                    settings[countryCode] = countryName.ToString();
                }
            }

            return new CountrySettingsObject(settings);
        }
    }
}
