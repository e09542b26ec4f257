/*
 * Builds a JournalInfoList from the "OBJECTS" array of a JSON object, converting each element in
 * array order with one shared JournalInfoConverter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.Converters
{
	public class JournalInfoListConverter : EntityConverter<JournalInfoList>
	{
		protected override JournalInfoList ReadJson(JsonReader reader, JsonSerializer serializer)
		{
			var metadataList = new JournalInfoList();
			JournalInfoConverter converter = new JournalInfoConverter();
			var baseObject = JObject.Load(reader, EntityConverter.LoadSettings);
			var objecs = baseObject["OBJECTS"];
			foreach (JToken child in objecs)
			{
				// Each element is cast to JObject, so an element that isn't an object throws
				// InvalidCastException.
				metadataList.Add(converter.ConvertFromJObject((JObject)child));
			}
			return metadataList;
		}

	}
}
