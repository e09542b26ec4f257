/*
 * Serializes a SalesList as an object holding a "fields" object with only NAME in it, and reads
 * one back from an object that carries objectType, id and fields.NAME.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.Converters.Opportunity
{
    public sealed class SalesListConverter : EntityConverter<DomainEntity.Opportunity.SalesList>
    {
        protected override void WriteJson(JsonWriter writer, DomainEntity.Opportunity.SalesList entity, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("fields");
            writer.WriteStartObject();
            writer.WritePropertyName("NAME");
            writer.WriteValue(entity.Name);
            writer.WriteEndObject();
            writer.WriteEndObject();
        }

        protected override DomainEntity.Opportunity.SalesList ReadJson(JsonReader reader, JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader, LoadSettings);

            JToken objectTypeToken;
            JToken idToken;
            JToken fieldsToken;
            JToken nameToken;
            // The four lookups run in this order and stop at the first miss, so any absent
            // property gives null instead of an exception. A "fields" value that is not an object
            // makes the cast throw.
            if (jObject.TryGetValue("objectType", out objectTypeToken) &&
                jObject.TryGetValue("id", out idToken) &&
                jObject.TryGetValue("fields", out fieldsToken) &&
                ((JObject)fieldsToken).TryGetValue("NAME", out nameToken))
            {
                // The object type, id and name are each read as strings and passed in that order.
                return new DomainEntity.Opportunity.SalesList(objectTypeToken.Value<string>(), idToken.Value<string>(), nameToken.Value<string>());
            }

            return null;
        }
    }
}
