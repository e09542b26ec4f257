/*
 * Converts a TagList to and from a plain JSON array, writing each tag as one value and reading
 * each element back as a string in array order.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.EntityConverter
{
    /// <summary>
    /// Converts a JSON response from the server to a <see cref="TagList"/> object.
    /// </summary>
    public class TagListConverter : JsonConverter
	{
		/// <internalRef/>
		/// <seealso cref="JsonConverter.WriteJson"/>
		public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
		{
			var tagList = (TagList)value!;
			// An empty TagList is written as an empty array.
			writer.WriteStartArray();

            foreach (var tag in tagList)
            {
                writer.WriteValue(tag);
            }

            writer.WriteEndArray();
        }

		/// <internalRef/>
		/// <seealso cref="JsonConverter.ReadJson"/>
		public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
		{
			var tagList = new TagList();
            var jArray = JArray.Load(reader);
            // Elements are read with Value<string>, so a number such as 5 becomes "5" and a JSON
            // null becomes a null entry.
            tagList.AddRange(jArray.Select(tag => tag.Value<string>())!);
            return tagList;
        }

		/// <internalRef/>
		/// <seealso cref="JsonConverter.CanConvert"/>
		public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(TagList);
        }
    }
}
