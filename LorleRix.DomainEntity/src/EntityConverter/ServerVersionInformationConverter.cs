/*
 * Reads a server version object into a ServerVersionInformation and writes one back as a flat JSON
 * object. On read the payload may sit inside a "fields" object or arrive flat. Either way
 * ConvertFromJObject parses "productversion", "major" and "minor" as nullable integers, logging
 * each one that fails, and parses "build" as a plain integer that falls back to 0. Writing emits
 * the four parts of the Version property.
 */
using System;
using VelreRa.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.EntityConverter
{
	/// <summary>
	/// Converts a version information object from server response (usually from the server information call) to a <see cref="ServerVersionInformation"/>.
	/// </summary>
	public class ServerVersionInformationConverter : JsonConverter
	{
		/// <summary>
		/// Shared by all instances and used only to log version parts that cannot be parsed.
		/// </summary>
		private static readonly ILogger Logger = LogManager.Get<ServerVersionInformationConverter>();

		/// <internalRef/>
		/// <seealso cref="JsonConverter.WriteJson"/>
		public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
		{
            var versionInformation = (ServerVersionInformation)value!;
            writer.WriteStartObject();
			writer.WritePropertyName("productversion");
			serializer.Serialize(writer, versionInformation.Version.Major);
			writer.WritePropertyName("major");
			serializer.Serialize(writer, versionInformation.Version.Minor);
			writer.WritePropertyName("minor");
			serializer.Serialize(writer, versionInformation.Version.Build);
			writer.WritePropertyName("build");
			serializer.Serialize(writer, versionInformation.Version.Revision);
			writer.WriteEndObject();
		}

		/// <internalRef/>
		/// <seealso cref="JsonConverter.ReadJson"/>
		public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
		{
			var jObject = JObject.Load(reader);
			// Value<JObject> gives null when "fields" is absent, which selects the flat form. For
			// example, {"major":"3"} is parsed directly, while {"fields":{"major":"3"}} is parsed
			// through its inner object.
			var jPrimary = jObject.Value<JObject>("fields");
			if (jPrimary == null)
			{
				return ConvertFromJObject(jObject);
			}

			return ConvertFromJObject(jPrimary);
		}

		private ServerVersionInformation ConvertFromJObject(JObject jObject)
		{
			// A missing "build" and an unparsable one both end at 0. For example, "12a" gives 0
			// and "12" gives 12. Unlike the other parts, build is never null and is never logged.
			if (!jObject.TryGetValue("build", out var buildToken) || !int.TryParse(buildToken.Value<string>(), out int build))
			{
				build = 0;
			}

			// A missing or null property becomes an empty string, which TryParseNullableInteger
			// then turns into null.
			string productVersion = jObject["productversion"]?.Value<string>() ?? string.Empty;
			string major = jObject["major"]?.Value<string>() ?? string.Empty;
			string minor = jObject["minor"]?.Value<string>() ?? string.Empty;

			int? productVersionNumber = this.TryParseNullableInteger(productVersion);
			if (!productVersionNumber.HasValue)
			{
				Logger.Error($"Tried to parse server product version that is not a int value: {default(int)}", productVersion);
			}

			int? majorVersionNumber = this.TryParseNullableInteger(major);
			if (!majorVersionNumber.HasValue)
			{
				Logger.Error($"Tried to parse server major version that is not a int value: {default(int)}", major);
			}

			int? minorVersionNumber = this.TryParseNullableInteger(minor);
			if (!minorVersionNumber.HasValue)
			{
				Logger.Error($"Tried to parse server minor version that is not a int value: {default(int)}", minor);
			}

			return new ServerVersionInformation(productVersionNumber, majorVersionNumber, minorVersionNumber, build);
		}

		/// <summary>
		/// Wraps int.TryParse so that failure gives null instead of 0, letting callers tell a real
		/// "0" from bad input. For example, "7" gives 7, while "" or "x" gives null.
		/// </summary>
		private int? TryParseNullableInteger(string val)
		{
			bool success = int.TryParse(val, out int result);
			if (!success)
			{
				return null;
			}

			return result;
		}

		/// <internalRef/>
		/// <seealso cref="JsonConverter.CanConvert"/>
		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(ServerVersionInformation);
		}
	}
}
