/*
 * Turns a JSON payload of conflicting items into a ConflictingItemsDictionary keyed by GUID, and
 * it accepts two payload shapes. ReadJson loads the root token and branches on its type. An object
 * is read as a "results" array whose keys are "GGUID" and "objectType". A bare array is read with
 * the keys "gguid" and "dataObjectType". Any other root gives null. Both branches build one
 * DataObjectList per entry and pass each data object to DeserializeDataObject, which sets the
 * GUID, start, end and keyword fields through DeserializeDateTime.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.Converters
{
    public class ConflictingItemsDictionaryConverter : EntityConverter<ConflictingItemsDictionary>
    {
        protected override ConflictingItemsDictionary ReadJson(JsonReader reader, JsonSerializer serializer)
        {
            // The token type decides the key names used further down, so the two shapes never mix
            // inside one payload.
            var rootToken = JToken.Load(reader, LoadSettings);

            switch (rootToken.Type)
            {
                case JTokenType.Object:
                    return DeserializeFromGw(rootToken);

                case JTokenType.Array:
                    return DeserializeFromOpen(rootToken);

                default:
                    return null;
            }
        }

        private ConflictingItemsDictionary DeserializeFromGw(JToken rootToken)
        {
            var conflictingItemsDictionary = new ConflictingItemsDictionary();

            // When "results" is absent, Value returns null and the foreach cannot enumerate it, so
            // this branch needs that array to be present.
            foreach (var jColl in rootToken.Value<JArray>("results"))
            {
                var gguid = GUID.Parse(jColl["GGUID"].Value<string>());
                var dataObjects = new DataObjectList(Array.Empty<IDataObject>());

                foreach (var jDataObject in jColl["dataObjects"])
                {
                    // The key names are passed in as arguments, so the same field mapping serves
                    // both shapes and only the casing of the keys differs.
                    var dataObject = DeserializeDataObject(jDataObject, "objectType", "GGUID");

                    dataObjects.AddObject(dataObject);
                }

                conflictingItemsDictionary.Add(gguid, dataObjects);
            }

            return conflictingItemsDictionary;
        }

        private ConflictingItemsDictionary DeserializeFromOpen(JToken rootToken)
        {
            var conflictingItemsDictionary = new ConflictingItemsDictionary();

            foreach (var jColl in rootToken)
            {
                var gguid = GUID.Parse(jColl["gguid"].Value<string>());
                var dataObjects = new DataObjectList(Array.Empty<IDataObject>());

                foreach (var jDataObject in jColl["dataObjects"])
                {
                    // Here the lowercase key variants are passed in, to match the array-shaped
                    // payload.
                    var dataObject = DeserializeDataObject(jDataObject, "dataObjectType", "gguid");

                    dataObjects.AddObject(dataObject);
                }

                conflictingItemsDictionary.Add(gguid, dataObjects);
            }

            return conflictingItemsDictionary;
        }

        private DataObject DeserializeDataObject(JToken jDataObject, string objectTypeKey, string gguidKey)
        {
            // The object type string becomes the DataObject's type, and the remaining values are
            // stored as fields.
            var dataObject = new DataObject(jDataObject[objectTypeKey].Value<string>());

            dataObject.SetField(FieldNames.Gguid, GUID.Parse(jDataObject[gguidKey].Value<string>()));
            dataObject.SetField(FieldNames.StartDt, DeserializeDateTime(jDataObject["startTime"]));
            dataObject.SetField(FieldNames.EndDt, DeserializeDateTime(jDataObject["endTime"]));
            // The keyword is the only value read with a null check, so a missing keyword leaves
            // the field null instead of failing.
            dataObject.SetField(FieldNames.Keyword, jDataObject["keyword"]?.Value<string>());

            return dataObject;
        }

        private DateTime? DeserializeDateTime(JToken jDateTime)
        {
            switch (jDateTime.Type)
            {
                case JTokenType.Integer:
                    // Integer times are milliseconds since the Unix epoch in UTC. For example,
                    // 86400000 becomes one day after the epoch, which is then shifted to the
                    // machine's local time.
                    var dateTimeStartPoint = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    var millisecondsSince1970 = jDateTime.Value<long>();
                    var dateTimeUtc = dateTimeStartPoint.AddMilliseconds(millisecondsSince1970);

                    return dateTimeUtc.ToLocalTime();

                case JTokenType.Date:
                    // A date token produced by the reader is relabelled as UTC whatever its Kind
                    // was, so its clock value is taken as UTC before the local conversion.
                    dateTimeUtc = DateTime.SpecifyKind(jDateTime.Value<DateTime>(), DateTimeKind.Utc);

                    return dateTimeUtc.ToLocalTime();

                default:
                    // Null tokens, strings and any other token type give a null time.
                    return null;
            }
        }
    }
}
