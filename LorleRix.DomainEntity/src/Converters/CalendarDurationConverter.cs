/*
 * Maps a calendar duration to and from a JSON object whose single "duration" property holds the
 * numeric value. Reading takes the value as a double, and a missing "duration" key reads as 0.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.Converters
{
    public class CalendarDurationConverter : EntityConverter<CalendarDuration>
    {
        protected override void WriteJson(JsonWriter writer, CalendarDuration entity, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("duration");
            writer.WriteValue(entity.Value);
            writer.WriteEndObject();
        }

        protected override CalendarDuration ReadJson(JsonReader reader, JsonSerializer serializer)
        {
            var value = JObject.Load(reader, LoadSettings).Value<double>("duration");
            return new CalendarDuration(value);
        }
    }
}
