using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using LorleRix.DomainEntity.Maps;

namespace LorleRix.DomainEntity.EntityConverter
{
    /// <summary>
    /// Reads a data-object list and turns each object into a pair of group value and
    /// aggregated value (the aggregation query's ALIAS_AGGREGATED_VALUE). Writing does nothing.
    /// </summary>
    public class GroupedValueListConverter : JsonConverter
    {

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var dataObjectList = _dataObjectListConverter.ReadJson(reader, objectType, existingValue, serializer) as DataObjectList;

            var groupedValueList = new GroupedValueList();

            // The group field is the first key that is neither the aggregate nor
            // OBJECT_TYPE_FOR_CUSTOM_QUERY. With no such key (an ungrouped aggregation) each object's
            // value comes with a null group; with no objects the result is empty.
            FieldName groupFieldName = DetermineGroupFieldName(dataObjectList.Objects);
            foreach (var xrmObject in dataObjectList.Objects)
            {
                // Objects that lack the group field get a null group value.
                var groupedValue = new GroupedValue(GetGroupFieldValueIfExist(xrmObject, groupFieldName), xrmObject.GetField<int>(_aggregatedValueFieldName));
                groupedValueList.Add(groupedValue);
            }
            return groupedValueList;
        }

        private static object GetGroupFieldValueIfExist(IDataObject dataObject, FieldName groupFieldName)
        {
            if (groupFieldName != null && dataObject.Fields.ContainsKey(groupFieldName))
            {
                return dataObject.GetField(groupFieldName);
            }
            return null;
        }

        private FieldName DetermineGroupFieldName(IEnumerable<IDataObject> objects)
        {
            foreach (var xrmObject in objects)
            {
                var groupFieldName = xrmObject.Fields.Keys.FirstOrDefault(fieldName => fieldName != _aggregatedValueFieldName && fieldName != (FieldName)"OBJECT_TYPE_FOR_CUSTOM_QUERY");
                if(groupFieldName != null)
                {
                    return groupFieldName;
                }
            }

            return null;
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(GroupedValueList);
        }

        private readonly Converters.DataObjectListConverter _dataObjectListConverter = new Converters.DataObjectListConverter();
        private static readonly FieldName _aggregatedValueFieldName = (FieldName)CustomQueryAliases.AggregatedValue;
    }
}
