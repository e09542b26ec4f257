/*
 * Maps a subscription check result to and from a JSON object with an "id" string and a nested
 * "fields" object that holds USERACTIVATED. Writing and reading use the same shape.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.Converters
{
    public class SubscriptionCheckResultConverter : EntityConverter<SubscriptionCheckResult>
    {
        protected override void WriteJson(JsonWriter writer, SubscriptionCheckResult entity, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("fields");
            writer.WriteStartObject();
            writer.WritePropertyName("USERACTIVATED");
            // Because of the null-conditional access, a null entity writes null for both values
            // instead of throwing.
            serializer.Serialize(writer, entity?.UserActivated);
            writer.WriteEndObject();
            writer.WritePropertyName("id");
            serializer.Serialize(writer, entity?.Id);

            writer.WriteEndObject();
        }

        protected override SubscriptionCheckResult ReadJson(JsonReader reader, JsonSerializer serializer)
        {
            JObject root = JObject.Load(reader, LoadSettings);

            // The reader expects a "fields" object. Within it, the flag name is matched
            // case-insensitively, so "userActivated" is also found. When the property is absent,
            // the result is false.
            JProperty userActivatedProperty = root["fields"].Value<JObject>().Properties()
                .FirstOrDefault(property => "USERACTIVATED".Equals(property.Name, StringComparison.OrdinalIgnoreCase));

            return new SubscriptionCheckResult
            {
                UserActivated = userActivatedProperty?.Value.Value<bool>() ?? false,
                Id = root.Value<string>("id")
            };
        }
    }
}
