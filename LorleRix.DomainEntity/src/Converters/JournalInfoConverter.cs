/*
 * Reads a JSON object's "GGUID" and "ETAG" properties into a JournalInfo; ConvertFromJObject is
 * public so that JournalInfoListConverter can reuse it for each list element.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace LorleRix.DomainEntity.Converters
{
    public class JournalInfoConverter : EntityConverter<JournalInfo>
	{
		protected override JournalInfo ReadJson(JsonReader reader, JsonSerializer serializer)
		{
			JObject jObject = JObject.Load(reader, EntityConverter.LoadSettings);
			return ConvertFromJObject(jObject);
		}

		public JournalInfo ConvertFromJObject(JObject jObject)
		{
			GUID guid = new GUID(jObject["GGUID"].Value<string>());
			// Leading and trailing double quotes are trimmed, so a quoted tag is stored without
			// its quotes.
			string etag = jObject["ETAG"].Value<string>().Trim('"');
			return new JournalInfo(guid, etag);
		}
    }
}
