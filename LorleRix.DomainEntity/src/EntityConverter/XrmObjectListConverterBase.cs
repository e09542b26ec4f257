/*
 * Generic list converter that hands each element to a record converter supplied by the subclass.
 * Writing emits a JSON array of records. Reading picks a helper from the outer JSON shape to find
 * the array of record objects, then converts each one into the list from GetMassData.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.DomainEntity.EntityConverter.Helpers.XrmList;

namespace LorleRix.DomainEntity.EntityConverter
{
    public abstract class XrmObjectListConverterBase<TEntityType, TListType> : JsonConverter 
        where TEntityType : IXrmObject 
        where TListType : IXrmObjectList<TEntityType>
    {
        private readonly XrmObjectListConverterHelperFactory _helperFactory = new XrmObjectListConverterHelperFactory();

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var xrmObjectConverter = GetConverter();
            // A value that is null or not a list of TEntityType is written as an empty array [].
            var xrmObjectList = value as IXrmObjectList<TEntityType>;

            writer.WriteStartArray();
            if (xrmObjectList != null)
            {
                foreach (var xrmObject in xrmObjectList.Objects)
                {
                    xrmObjectConverter.WriteJson(writer, xrmObject, serializer);
                }
            }
            writer.WriteEndArray();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            TListType xrmObjectList = GetMassData();
            XrmObjectConverterBase<TEntityType> xrmObjectConverter = GetConverter();

            JToken jsonArray = JToken.Load(reader);
            var helper = _helperFactory.CreateHelper(jsonArray);

            var jObjectContainsObjects = helper.GetTheJArrayWhichContainsObjects(jsonArray);

            foreach (var item in jObjectContainsObjects)
            {
                // Each element must be a JObject. The element converter chooses its own layout
                // helper per record, so standard and flat records can be mixed in one array.
                xrmObjectList.AddObject(xrmObjectConverter.XrmObjectFromJObject((JObject)item));
            }

            return xrmObjectList;
        }

        protected abstract TListType GetMassData();
        protected abstract XrmObjectConverterBase<TEntityType> GetConverter();

        public override bool CanConvert(Type objectType)
        {
            // Exact type match on TListType only.
            return objectType == typeof(TListType);
        }
    }
}
