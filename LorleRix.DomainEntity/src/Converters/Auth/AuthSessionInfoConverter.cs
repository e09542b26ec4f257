/*
 * Builds an AuthSessionInfo from a session JSON object and reads every key leniently. A missing
 * string becomes empty, a missing boolean false, and a missing date DateTime's default, except
 * expires, which stays null. Dates are converted to local time.
 */
namespace LorleRix.DomainEntity.Converters.Auth
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Newtonsoft.Json.Linq;

    using LorleRix.DomainEntity.Auth;
    using LorleRix.DomainEntity.Converters.Helpers;

    public class AuthSessionInfoConverter : EntityConverter<AuthSessionInfo>
    {
        protected override AuthSessionInfo ReadJson(Newtonsoft.Json.JsonReader reader, Newtonsoft.Json.JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader, EntityConverter.LoadSettings);
            // A missing or null id becomes an empty string, so Id is never null.
            var id = jObject["id"]?.Value<string>() ?? string.Empty;

            // Scopes are read only when "scope" is a JSON array; a missing key or any other token
            // type gives an empty array rather than null.
            var scopes = jObject["scope"] is JArray scopeArray
                             ? scopeArray.Values().Select(scope => scope.Value<string>()).ToArray()
                             : Array.Empty<string>();

            // Shared by the three date keys. The null-conditional turns a missing key into null,
            // and only present values go through ToLocalTime.
            DateTime? ReadDateTime(string key)
            {
                var value = jObject[key];
                return value?.ValueOrNull<DateTime>()?.ToLocalTime();
            }

            // A missing "metaData" key, or one that is not an object, gives an empty sequence. A
            // JObject already enumerates as key/value pairs, so both branches fit the same loop.
            var metadata = jObject["metaData"] is not JObject metadataJson ? Enumerable.Empty<KeyValuePair<string, JToken>>() : metadataJson;

            var metaData = new Dictionary<string, string>();

            foreach (var pair in metadata)
            {
                // A null value is stored as an empty string, so Metadata holds no null values.
                metaData[pair.Key] = pair.Value?.Value<string>() ?? string.Empty;
            }

            var authSessionInfo = new AuthSessionInfo(id)
            {
                Scopes = scopes,
                ClientDisplayName = jObject["clientDisplayname"]?.Value<string>() ?? string.Empty,
                CurrentSession = jObject["currentSession"]?.ValueOrNull<bool>() ?? false,
                FirstAccess = ReadDateTime("firstAccess").GetValueOrDefault(),
                LastRefresh = ReadDateTime("lastRefresh").GetValueOrDefault(),
                Expired = jObject["expired"]?.ValueOrNull<bool>() ?? false,
                Expires = ReadDateTime("expires"),
                Metadata = metaData,
                ExternalProvider = jObject["externalProvider"]?.Value<string>() ?? string.Empty
            };

            return authSessionInfo;
        }
    }
}
