using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity
{
    /// <summary>
    /// Column aliases shared with custom queries. DataObject.GetGguid reads RecordGguid, so
    /// changing its value breaks record ids.
    /// </summary>
    public class CustomQueryAliases
    {
        public const string ObjectTypeName = "OBJECT_TYPE_FOR_CUSTOM_QUERY";
        public const string SourceObjectTypeName = "SOURCE_OBJECT_TYPE_FOR_CUSTOM_QUERY";
        public const string RecordGguid = "RecordGGUIDForQuery";
        public const string AggregatedValue = "ALIAS_AGGREGATED_VALUE";
        public const string GroupField = "ALIAS_GROUP_FIELD";
    }
}
