/*
 * Converts view objects through the shared object converter. The view type is chosen from the
 * fields, and the isFavorite flag and an optional recordGuids array are added next to the standard
 * objectType and fields.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.DomainEntity;

namespace LorleRix.DomainEntity.Converters
{
    public class ViewObjectConverter : XrmObjectConverterBase<IViewObject>
    {
        protected override IViewObject CreateXrmObject(JObject jObject)
        {
            // This needs a "fields" object on the input.
            var viewType = jObject["fields"][FieldNames.ViewObject.Viewtype]?.Value<string>();
            // A view is either an map view or a normal one (Inifo, Statistics, ...). 
            // Map attributes are empty, while the other views have a viewType in SERVER.json, too.
            // When a map is requested it has different attributes than a normal view.
            if (!String.IsNullOrEmpty(viewType))
            {
                return new ViewObject(viewType);
            }

            // With no view type, a map view kind gives ADDRESS, and anything else, including a
            // missing kind, gives UNKNOWN.
            var viewKind = jObject["fields"][FieldNames.ViewObject.Viewkind]?.Value<string>();
            if (String.Equals(viewKind, ViewKinds.Map))
            {
                return new ViewObject("ADDRESS");
            }
            return new ViewObject("UNKNOWN");
        }

        protected override void FillAdditionalProperties(JObject jObject, IViewObject xrmObject)
        {
            // recordGuids is optional; when it is absent, the object's RecordGuids stay unchanged.
            // The Select is lazy, so each GUID is built only when the sequence is enumerated.
            var recordGuids = jObject["recordGuids"]?.ToObject<System.Collections.Generic.IEnumerable<string>>();
            if (recordGuids != null)
            {
                xrmObject.RecordGuids = recordGuids.Select(guidAsString => new GUID(guidAsString));
            }
            // A missing isFavorite reads as false.
            xrmObject.IsFavorite = jObject.Value<bool>("isFavorite");
        }

        protected override void SerializeAdditionalProperties(JsonWriter writer, IViewObject xrmObject,
            JsonSerializer serializer)
        {
            writer.WritePropertyName("isFavorite");
            writer.WriteValue(xrmObject.IsFavorite);
            WriteRecordGuids(writer, xrmObject);
        }

        private static void WriteRecordGuids(JsonWriter writer, IViewObject xrmObject)
        {
            // A null list leaves the property out of the output entirely, and on reading, an
            // absent property leaves RecordGuids unchanged.
            if (xrmObject.RecordGuids == null)
            {
                return;
            }

            writer.WritePropertyName("recordGuids");
            writer.WriteStartArray();
            foreach (var item in xrmObject.RecordGuids)
            {
                // Each GUID is written through its explicit string conversion.
                writer.WriteValue((string)item);
            }
            writer.WriteEndArray();
        }
    }
}
