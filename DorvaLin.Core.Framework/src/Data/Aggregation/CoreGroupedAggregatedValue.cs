using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Formatting;
using DorvaLin.Core.Framework.Data.QueryFilter;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;
using LorleRix.DomainEntity.Query.OpenSqlFilter;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
using VelreRa.Extensions;

namespace DorvaLin.Core.Framework.Data.Aggregation
{
    /// <summary>
    /// Represents an aggregated value which corresponds to a unique group value
    /// in a grouped aggregation.
    /// </summary>
    public class CoreGroupedAggregatedValue : CoreAggregatedValue, ICoreGroupedAggregatedValue
    {
        private readonly object _groupValue;
        private readonly IFieldDefinition _groupFieldDefinition;
        private readonly IQueryFilter _queryFilter;

        IFieldDefinition ICoreGroupedAggregatedValue.GroupFieldDefinition
        {
            get { return _groupFieldDefinition; }
        }

        #region Public properties

        public Color? GroupColor { get; }
        #endregion Public properties

        /// <summary>
        /// Creates a new COREGroupedAggregatedValue instance from a GroupedValue
        /// delivered by the backend.
        /// </summary>
        /// <param name="valueFormatterService">The IValueFormatterService to use.</param>
        /// <param name="groupedValue">The GroupedValue delivered by the backend.</param>
        /// <param name="objectType">The parent object type.</param>
        /// <param name="groupFieldDefinition">The field definition of the group value.</param>
        /// <param name="valueFieldDefinition">The field definition of the aggregated value.</param>
        /// <param name="queryFilter">The query filter to use to group by this group.</param>
        /// <param name="groupColor">The group color. Can be null.</param>
        public CoreGroupedAggregatedValue(IValueFormatterService valueFormatterService, GroupedValue groupedValue, ObjectType objectType, IFieldDefinition groupFieldDefinition, IFieldDefinition valueFieldDefinition,
            IQueryFilter queryFilter = null, Color? groupColor = null)
            : base(valueFormatterService, groupedValue != null ? new AggregatedValue(groupedValue.Value) : null, objectType, valueFieldDefinition)
        {
            // A null groupedValue leaves the group value null, so CreateGroupQueryFilter later
            // builds the empty-value filter for this group.
            _groupValue = groupedValue?.Group;
            _groupFieldDefinition = groupFieldDefinition;
            _queryFilter = queryFilter;
            GroupColor = groupColor;
        }

        public T GetGroupValue<T>()
        {
            return DataObjectValueConverter.UnwrapValue<T>(_groupValue, _groupFieldDefinition);
        }

        public string FormatGroupValue()
        {
            // The group value is read through the shared accessor with a null default, so
            // formatting uses the same unwrapping as GetGroupValue.
            var value = CoreObjectValueAccessors.GetGroupValue(this, CoreObjectValueAccessors.CoreObjectValueDefaults.Null);
            return FormatValue(value, _groupFieldDefinition, CoreAggregatedValueFormatOptions.Default);
        }

        /// <summary>
        /// Creates a query filter to filter by this group.
        /// </summary>
        /// <param name="queryFilterFactory">The factory to produce the query filter.</param>
        /// <param name="objectType">The object type on which to searcg.</param>
        /// <returns>The query filter to search.</returns>
        public IQueryFilter CreateGroupQueryFilter(IQueryFilterFactory queryFilterFactory, ObjectType objectType)
        {
            // A filter supplied at construction takes precedence over every rule below and is
            // returned unchanged, even for a null group value.
            if (_queryFilter != null)
            {
                return _queryFilter;
            }

            // A null group value means the records have no value in the group field, so the filter
            // searches for null instead of comparing against a value.
            if (_groupValue == null)
            {
                var nullFilter = new NullComparisonFilter(_groupFieldDefinition.FieldName, ComparisonOperator.IsNull);
                // In string group by, the COUNT(*) contains the items with empty field value.
                return IsGroupByStringField()
                    ? (IQueryFilter)new LogicFilter(LogicFilterType.Or, nullFilter, queryFilterFactory.CreateComparisonFilter(objectType.Name, _groupFieldDefinition.FieldName, _groupFieldDefinition, ComparisonOperator.Equal, string.Empty))
                    : nullFilter;
            }

            // Selection value lists are checked before cardinality, so they always use the
            // selection-specific search even when they allow several values.
            if (_groupFieldDefinition.IsSelectionValueListField())
            {
                return CreateSelectionValueQueryFilter();
            }

            // Multi-value fields store several values in one field, so a record belongs to the
            // group either on an exact match or when the stored text contains the group value,
            // e.g. group "A" also matches "A;B".
            if (_groupFieldDefinition.PossibleValueCardinality == PossibleValueCardinality.ZeroToN || _groupFieldDefinition.PossibleValueCardinality == PossibleValueCardinality.OneToN)
            {
                return CreateMultiSuggestQueryFilter(queryFilterFactory, objectType);
            }

            // Single-value fields need only an exact equality comparison.
            return queryFilterFactory.CreateComparisonFilter(objectType.Name, _groupFieldDefinition.FieldName, _groupFieldDefinition, ComparisonOperator.Equal, _groupValue);
        }

        /// <summary>
        /// Checks if the group by is executed in a string field.
        /// </summary>
        /// <returns></returns>
        private bool IsGroupByStringField()
        {
            // Only text-like fields can hold an empty string besides null, which is why the null
            // group adds the empty-string alternative.
            return _groupFieldDefinition.IsStringListSuggestField()
                || _groupFieldDefinition.FieldType == FieldType.String
                || _groupFieldDefinition.FieldType == FieldType.Text;
        }

        /// <summary>
        /// Creates a selection value-specific search expression. When the group value holds
        /// several comma separated values, one selection value search node is created for each
        /// possible value, negated for the values absent from the group, and all are AND-ed.
        /// </summary>
        /// <returns>The created filter.</returns>
        private IQueryFilter CreateSelectionValueQueryFilter()
        {
            string groupStringValue;
            // Only string and GUID group values can be turned into selection searches; any other
            // type yields a null filter.
            switch (_groupValue)
            {
                case string groupString:
                    groupStringValue = groupString;
                    break;
                case GUID groupGuid:
                    groupStringValue = groupGuid.ToString();
                    break;
                default:
                    return null;
            }

            // Group value by all life cycle values are encoded comma separated.
            if (groupStringValue.IndexOf(",", System.StringComparison.Ordinal) >= 0)
            {
                // Partition the possible values into present and absent matches.
                // Note that maybe null possible value exists in any of the two groups.
                _groupFieldDefinition.PossibleValues.Bucketize(possibleValue => possibleValue.GetDatabaseValue<string>() is string databaseValue && groupStringValue.IndexOf(databaseValue, System.StringComparison.OrdinalIgnoreCase) >= 0, out IEnumerable<IPossibleValue> presentValues, out IEnumerable<IPossibleValue> absentValues);

                // Example: possible values g1, g2 and g3 with group "g1,g3" give positive nodes
                // for g1 and g3 and a negated node for g2, AND-ed so that records carry exactly
                // that combination.
                return new LogicFilter(LogicFilterType.And, CreateLike(presentValues).Concat(CreateLike(absentValues, negative: true)));
            }

            // Without a comma the group is a single selection value and needs one positive node,
            // provided it parses as a GUID.
            if (GUID.TryParse(groupStringValue, out GUID parsedGuid))
            {
                return new OpenSqlSelectionValueSearchNode((FieldName) $"TARGET.{_groupFieldDefinition.FieldName}", negative: false, selectionValueGuids: parsedGuid);
            }

            // A single value that is not a GUID cannot be searched as a selection value, so no
            // filter is produced.
            return null;

            // Private function which returns one selection value search node for each possible value with a valid GUID.
            IEnumerable<IQueryFilter> CreateLike(IEnumerable<IPossibleValue> possibleValues, bool negative = false)
            {
                // Possible values whose database value does not parse as a GUID are dropped, so
                // they add no node to either the positive or the negated list.
                return from guidString in possibleValues.Select(possibleValue => possibleValue.GetDatabaseValue<string>())
                    let possibleValueGuid = GUID.TryParse(guidString, out GUID guid) ? guid : null
                    where possibleValueGuid != null
                    select new OpenSqlSelectionValueSearchNode((FieldName) $"TARGET.{_groupFieldDefinition.FieldName}", negative, possibleValueGuid);
            }
        }

        private IQueryFilter CreateMultiSuggestQueryFilter(IQueryFilterFactory queryFilterFactory, ObjectType objectType)
        {
            return new LogicFilter(LogicFilterType.Or,
                        queryFilterFactory.CreateComparisonFilter(objectType.Name, _groupFieldDefinition.FieldName, _groupFieldDefinition, ComparisonOperator.Equal, _groupValue),
                        queryFilterFactory.CreateComparisonFilter(objectType.Name, _groupFieldDefinition.FieldName, _groupFieldDefinition, ComparisonOperator.Like, $"%{_groupValue}%"));
        }
    }
}
