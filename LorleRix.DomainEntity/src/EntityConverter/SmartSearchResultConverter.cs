/*
 * Builds a SmartSearchResult from the server's search payload and supports reading only; writing
 * throws. Three counters are copied over. Each entry under "results" becomes a DataObject of its
 * named object type, carrying GGUID, caption, detail info and subtype as fields, and all of them
 * are collected in one DataObjectList.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.EntityConverter
{
    /// <summary>
    /// Converts a smart search result object from server response to a <see cref="SmartSearchResult"/>.
    /// </summary>
    public class SmartSearchResultConverter : JsonConverter
    {
		/// <internalRef/>
		/// <seealso cref="JsonConverter.WriteJson"/>
		public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}

		/// <internalRef/>
		/// <seealso cref="JsonConverter.ReadJson"/>
		public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
		{
			var token = JToken.ReadFrom(reader);
			var smartSearchResult = new SmartSearchResult();
			// Each of these counters is required; the indexer returns null for a missing property,
			// and reading its value then throws.
			smartSearchResult.Count = token["resultCount"]!.Value<int>();
			smartSearchResult.NumHits = token["numHits"]!.Value<int>();
			smartSearchResult.NumPages = token["numPages"]!.Value<int>();
			var list = new DataObjectList();

			// An empty "results" array gives an empty list, but a missing one cannot be iterated
			// and throws.
			foreach (var result in token["results"]!)
			{
				// All five per-result properties are required, and each DataObject is added to the
				// list in the order the server sent it.
				var dataObject = new DataObject((ObjectTypeName)result["objectType"]!.Value<string>());
				dataObject.SetField(FieldNames.Gguid, result["GGUID"]!.Value<string>());
				dataObject.SetField(FieldNames.SmartSearch.Caption, result["caption"]!.Value<string>());
				dataObject.SetField(FieldNames.SmartSearch.DetailInfo, result["detailInfo"]!.Value<string>());
				dataObject.SetField(FieldNames.SmartSearch.SubType, result["objectSubType"]!.Value<string>());
				list.AddObject(dataObject);
			}

			smartSearchResult.Results = list;

			return smartSearchResult;
		}

		/// <internalRef/>
		/// <seealso cref="JsonConverter.CanConvert"/>
		public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(SmartSearchResult);
        }
    }
}
