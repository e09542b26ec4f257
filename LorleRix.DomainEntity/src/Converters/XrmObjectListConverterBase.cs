/*
 * Converts lists of objects by passing each element to an element converter that GetConverter
 * creates on every call; subclasses supply that converter and the list wrapper. Writing emits a
 * JSON array. Reading first lets the list helper factory find where the rows sit in the response.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.DomainEntity.Converters.Helpers;
using LorleRix.DomainEntity.Converters.Helpers.XrmList;

namespace LorleRix.DomainEntity.Converters
{
    public abstract class XrmObjectListConverterBase<TEntityType, TListType> : EntityConverter<TListType>
        where TListType : IXrmObjectList<TEntityType>
        where TEntityType : IXrmObject
    {
        private readonly XrmObjectListConverterHelperFactory _helperFactory = new XrmObjectListConverterHelperFactory();

        protected abstract TListType CreateList(IEnumerable<TEntityType> items);

        protected abstract XrmObjectConverterBase<TEntityType> GetConverter();

        protected override void WriteJson(JsonWriter writer, TListType entity, JsonSerializer serializer)
        {
            var dataObjectConverter = GetConverter();
            writer.WriteStartArray();
            // A null list is written as an empty array, not as null.
            if (entity != null)
            {
                foreach (TEntityType xrmObject in entity.Objects)
                {
                    dataObjectConverter.WriteJson(writer, xrmObject, serializer);
                }
            }
            writer.WriteEndArray();
        }

        protected override TListType ReadJson(JsonReader reader, JsonSerializer serializer)
        {
            var dataObjectConverter = GetConverter();

            var jReader = JToken.Load(reader, LoadSettings);

            // The Select is lazy, so elements are converted only when CreateList or its caller
            // enumerates them, and each row must be a JSON object or the cast throws. All rows
            // share one converter instance, which picks a new field helper for every object.
            var dataObjects =
                _helperFactory.CreateHelper(jReader)
                    .GetTheJArrayWhichContainsObjects(jReader)
                    .Select(jToken => dataObjectConverter.XrmObjectFromJObject((JObject) jToken));

            return CreateList(dataObjects);
        }
    }
}
