/*
 * Maps an auto number to and from a JSON object with one "autoNumber" string property. A null
 * value is written as an empty string, and a missing or null property reads back as an empty
 * string, so null never comes back from a round trip.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.Converters
{
    public class AutoNumberConverter : EntityConverter<AutoNumber>
    {
        protected override void WriteJson(JsonWriter writer, AutoNumber entity, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("autoNumber");
            serializer.Serialize(writer, entity.Value ?? string.Empty);
            writer.WriteEndObject();
        }

        protected override AutoNumber ReadJson(JsonReader reader, JsonSerializer serializer)
        {
            return new AutoNumber(JObject.Load(reader, LoadSettings).Value<string>("autoNumber") ?? string.Empty);
        }
    }
}
