/*
 * Reads and writes SalesList objects using the standard record layout, with values nested under
 * fields.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.DomainEntity.Opportunity;

namespace LorleRix.DomainEntity.EntityConverter.Opportunity
{
    public sealed class SalesListConverter : JsonConverter<SalesList>
    {
        public override void WriteJson(JsonWriter writer, SalesList value, JsonSerializer serializer)
        {
            // Only NAME is written, giving {"fields":{"NAME":...}}; the object type and id are
            // left out of the output.
            writer.WriteStartObject();

            writer.WritePropertyName("fields");
            writer.WriteStartObject();
            writer.WritePropertyName("NAME");
            writer.WriteValue(value.Name);
            writer.WriteEndObject();

            writer.WriteEndObject();
        }

        public override SalesList ReadJson(JsonReader reader, Type objectType, SalesList existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            JObject jObject = JObject.Load(reader);

            // All four lookups must succeed, in this order, for a SalesList to be built. If any
            // key is missing, the method returns null rather than throwing.
            if (jObject.TryGetValue("objectType", out JToken objectTypeToken) &&
                jObject.TryGetValue("id", out JToken id) &&
                jObject.TryGetValue("fields", out JToken fields) &&
                fields.Value<JObject>().TryGetValue("NAME", out JToken name))
            {
                return new SalesList((ObjectTypeName)objectTypeToken.Value<string>(), (GUID)id.Value<string>(), name.Value<string>());
            }

            return null;
        }
    }
}
