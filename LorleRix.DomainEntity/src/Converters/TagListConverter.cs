/*
 * Serializes a TagList as a bare JSON array of strings and reads it back the same way; the ETag
 * property is neither written nor read, so a deserialized list has a null ETag.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace LorleRix.DomainEntity.Converters
{
    public class TagListConverter : EntityConverter<TagList>
    {
        protected override void WriteJson(JsonWriter writer, TagList entity, JsonSerializer serializer)
        {
            writer.WriteStartArray();
            foreach (var tag in entity)
            {
                writer.WriteValue(tag);
            }
            writer.WriteEndArray();
        }

        protected override TagList ReadJson(JsonReader reader, JsonSerializer serializer)
        {
            var result = new TagList();
            var tags = JArray.Load(reader, LoadSettings);
            result.AddRange(tags.Select(tag => tag.Value<string>()));
            return result;
        }

    }
}
