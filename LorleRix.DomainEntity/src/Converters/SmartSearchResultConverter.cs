/*
 * Turns a smart search JSON response into a SmartSearchResult whose Results list holds one
 * lightweight DataObject per usable hit. The hit, page and result counts fall back to zero when
 * they are absent or null. Only entries that carry both an object type and a GGUID become objects.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.Converters
{
    public class SmartSearchResultConverter : EntityConverter<SmartSearchResult>
    {
        protected override SmartSearchResult ReadJson(JsonReader reader, JsonSerializer serializer)
        {
            JToken resultToken = JToken.ReadFrom(reader);
            // The list starts empty and is attached to the result before the loop, so objects
            // added below show up in result.Results. A response without "results" gives an empty
            // list, not null.
            DataObjectList results = new DataObjectList(Array.Empty<IDataObject>());
            SmartSearchResult result = new SmartSearchResult
            {
                Count = resultToken["resultCount"]?.Value<int?>() ?? 0,
                NumHits = resultToken["numHits"]?.Value<int?>() ?? 0,
                NumPages = resultToken["numPages"]?.Value<int?>() ?? 0,
                Results = results
            };

            if (resultToken["results"] is JToken resultsToken)
            {
                foreach (JToken resultElement in resultsToken)
                {
                    string type = resultElement["objectType"]?.Value<string>();
                    string gguid = resultElement["GGUID"]?.Value<string>();
                    // An entry with an empty or missing "objectType" or "GGUID" is skipped. The
                    // rest of the array is still read.
                    if (string.IsNullOrEmpty(type) || string.IsNullOrEmpty(gguid))
                    {
                        continue;
                    }

                    DataObject dataObject = new DataObject((ObjectTypeName)type);
                    dataObject.SetField(FieldNames.Gguid, gguid);
                    // Caption, detail info and subtype are optional, and a missing property passes
                    // null to SetField.
                    dataObject.SetField(FieldNames.SmartSearch.Caption, resultElement["caption"]?.Value<string>());
                    dataObject.SetField(FieldNames.SmartSearch.DetailInfo,
                        resultElement["detailInfo"]?.Value<string>());
                    dataObject.SetField(FieldNames.SmartSearch.SubType,
                        resultElement["objectSubType"]?.Value<string>());

                    results.AddObject(dataObject);
                }
            }

            return result;
        }
    }
}
