/*
 * Converts ServerVersionInformation to and from JSON. Reading accepts either a flat object or one
 * that wraps the values in a "fields" object. "productversion", "major" and "minor" are parsed as
 * nullable integers, and "build" as an int that defaults to 0. A missing or non-numeric version
 * part becomes null and is logged as an error instead of failing the read.
 */
using System;
using VelreRa.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.Converters
{
    public class ServerVersionInformationConverter : EntityConverter<ServerVersionInformation>
    {
        private static readonly ILogger Logger = LogManager.Get<ServerVersionInformationConverter>();

        /// <summary>
        /// Writes four properties whose values come from the entity's Version Major, Minor, Build
        /// and Revision, in turn.
        /// </summary>
        protected override void WriteJson(JsonWriter writer, ServerVersionInformation entity, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("productversion");
            serializer.Serialize(writer, entity.Version.Major);
            writer.WritePropertyName("major");
            serializer.Serialize(writer, entity.Version.Minor);
            writer.WritePropertyName("minor");
            serializer.Serialize(writer, entity.Version.Build);
            writer.WritePropertyName("build");
            serializer.Serialize(writer, entity.Version.Revision);
            writer.WriteEndObject();
        }

        protected override ServerVersionInformation ReadJson(JsonReader reader, JsonSerializer serializer)
        {
            JObject jObject = JObject.Load(reader, LoadSettings);
            // Value<JObject>("fields") is null when there is no "fields" key, and then the
            // top-level object is read instead.
            var fieldsObject = jObject.Value<JObject>("fields");
            return fieldsObject == null
                ? ConvertFromJObject(jObject)
                : ConvertFromJObject(fieldsObject);
        }

        private ServerVersionInformation ConvertFromJObject(JObject jObject)
        {
            // A missing "build", or text that int.TryParse rejects such as "abc", gives build 0
            // rather than null.
            if (!jObject.TryGetValue("build", out JToken buildToken) || !int.TryParse(buildToken.Value<string>(), out int build))
            {
                build = 0;
            }

            // Absent keys become empty strings, which int.TryParse rejects, so those parts end up
            // null below.
            string productVersionValue = jObject["productversion"]?.Value<string>() ?? string.Empty;
            string majorValue = jObject["major"]?.Value<string>() ?? string.Empty;
            string minorValue = jObject["minor"]?.Value<string>() ?? string.Empty;

            int? productVersion = TryParseNullableInteger(productVersionValue);
            if (!productVersion.HasValue)
            {
                Logger.Error(string.Format("Tried to parse server product version that is not a int value: {0}", 0), productVersionValue);
            }
            int? majorVersion = TryParseNullableInteger(majorValue);
            if (!majorVersion.HasValue)
            {
                Logger.Error(string.Format("Tried to parse server major version that is not a int value: {0}", 0), majorValue);
            }
            int? minorVersion = TryParseNullableInteger(minorValue);
            if (!minorVersion.HasValue)
            {
                Logger.Error(string.Format("Tried to parse server minor version that is not a int value: {0}", 0), minorValue);
            }

            return new ServerVersionInformation(productVersion, majorVersion, minorVersion, build);
        }

        /// <summary>
        /// Returns null instead of throwing for any string that int.TryParse rejects, including an
        /// empty one.
        /// </summary>
        private int? TryParseNullableInteger(string val)
        {
            if (!int.TryParse(val, out int result))
            {
                return null;
            }
            return result;
        }
    }
}
