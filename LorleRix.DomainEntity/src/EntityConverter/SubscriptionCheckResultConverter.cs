/*
 * Converts a SubscriptionCheckResult to and from an object holding an "id" and a nested "fields"
 * object with the USERACTIVATED flag. Reading matches the flag's name case-insensitively and maps
 * a missing flag to false.
 */
using System;
using System.Linq;
using VelreRa.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.EntityConverter
{
    /// <summary>
    /// Serializes the <see cref="SubscriptionCheckResult"/> instance from a server response.
    /// </summary>
    public class SubscriptionCheckResultConverter : JsonConverter
    {
		/// <internalRef/>
		/// <seealso cref="JsonConverter.WriteJson"/>
		public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
		{
			// A null or non-SubscriptionCheckResult value still produces the full object shape,
			// with null written for both values.
			SubscriptionCheckResult? subscriptionCheckResult = value as SubscriptionCheckResult;
			writer.WriteStartObject();
			writer.WritePropertyName("fields");
			writer.WriteStartObject();
			writer.WritePropertyName("USERACTIVATED");
			serializer.Serialize(writer, subscriptionCheckResult?.UserActivated);
			writer.WriteEndObject();
			writer.WritePropertyName("id");
			serializer.Serialize(writer, subscriptionCheckResult?.Id);
			writer.WriteEndObject();
		}

		/// <internalRef/>
		/// <seealso cref="JsonConverter.ReadJson"/>
		public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
		{
			var jObject = JObject.Load(reader);
			// The "fields" object is required; without it the Properties call below has nothing to
			// work on and fails.
			var fields = jObject["fields"]!.Value<JObject>();
			// Names are compared ignoring case, so "userActivated" and "USERACTIVATED" are both
			// accepted, and the first match wins.
			var propertyWithName = fields!.Properties().FirstOrDefault(property => property.Name.EqualsIgnoreCase("USERACTIVATED"));
			bool? userActivated = null;
			if (propertyWithName is not null)
			{
				userActivated = propertyWithName.Value.Value<bool>();
			}

			string id = jObject.Value<string>("id")!;

			// A missing flag falls back to default(bool), so it reads as false.
			return new SubscriptionCheckResult { UserActivated = userActivated ?? default, Id = id };
		}

		/// <internalRef/>
		/// <seealso cref="JsonConverter.CanConvert"/>
		public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(SubscriptionCheckResult);
        }
    }
}
