using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.Converters
{
    /// <summary>
    /// JSON of the ids a bulk operation could not handle: {"failedGuids": [id, ...]}; a plain
    /// array of ids is read too. Entries that are no valid id are skipped.
    /// </summary>
    public class FailedGuidListConverter : EntityConverter<FailedGuidList>
    {
        protected override void WriteJson(JsonWriter writer, FailedGuidList entity, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("failedGuids");
            writer.WriteStartArray();
            foreach (var guid in entity.FailedGuids)
            {
                writer.WriteValue((string)guid);
            }
            writer.WriteEndArray();
            writer.WriteEndObject();
        }

        protected override FailedGuidList ReadJson(JsonReader reader, JsonSerializer serializer)
        {
            var rootToken = JToken.Load(reader, LoadSettings);
            var guidArray = rootToken as JArray ?? rootToken["failedGuids"] as JArray;
            if (guidArray == null)
            {
                return new FailedGuidList();
            }

            return new FailedGuidList
            {
                FailedGuids = guidArray
                    .Where(token => token.Type == JTokenType.String)
                    .Select(token => GUID.Parse(token.Value<string>()))
                    .Where(guid => guid != null)
                    .ToArray()
            };
        }
    }
}
