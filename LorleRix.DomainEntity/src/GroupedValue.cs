using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using LorleRix.DomainEntity.EntityConverter;

namespace LorleRix.DomainEntity
{
    /// <summary>
    /// One group of an aggregation: the value of the group field and the aggregated value.
    /// </summary>
    public class GroupedValue
    {
        public object Group { get; }

        /// <summary>
        /// The same as Group.
        /// </summary>
        public object GroupFieldValue => Group;

        public object Value { get; }

        public GroupedValue(object group, object value)
        {
            Group = group;
            Value = value;
        }
    }

    /// <summary>
    /// The groups of an aggregation in the order the server gave them. Serialised through
    /// GroupedValueListConverter.
    /// </summary>
    [JsonConverter(typeof(GroupedValueListConverter))]
    public class GroupedValueList
    {
        private readonly List<GroupedValue> _values = new List<GroupedValue>();

        public IReadOnlyList<GroupedValue> Values => _values;

        public GroupedValueList()
        {
        }

        public GroupedValueList(IEnumerable<KeyValuePair<object, decimal>> groupedValues)
        {
            _values.AddRange(groupedValues.Select(pair => new GroupedValue(pair.Key, pair.Value)));
        }

        public void Add(GroupedValue groupedValue)
        {
            _values.Add(groupedValue);
        }
    }
}
