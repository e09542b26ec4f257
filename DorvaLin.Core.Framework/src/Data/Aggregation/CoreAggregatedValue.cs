/*
 * Wraps aggregation results so callers can read them typed or as display strings, and turns custom
 * grouped aggregation results into per-group values. CoreAggregatedValue keeps only the raw value
 * from its AggregatedValue, plus the field definition and object type needed to format it. Its
 * static FormatValue is the formatting path that CoreCustomGroupedAggregation also uses. Options
 * for that path come from CoreAggregatedValueFormatOptions, built through its nested Builder or
 * taken from Default when none are given. Grouped results are paired by position with their group
 * definitions, and each pair becomes a CoreGroupedAggregatedValue under a synthetic text group
 * field.
 */
using VelreRa.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Data.Formatting;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Aggregation
{
    public class CoreAggregatedValue : ICoreAggregatedValue
    {
        private readonly IValueFormatterService _valueFormatterService;
        private readonly object _value;
        private readonly ObjectType _objectType;
        private readonly IFieldDefinition _fieldDefinition;

        IFieldDefinition ICoreAggregatedValue.FieldDefinition => _fieldDefinition;

        public CoreAggregatedValue(IValueFormatterService valueFormatterService,
                                   AggregatedValue aggregatedValue,
                                   ObjectType objectType,
                                   IFieldDefinition fieldDefinition)
        {
            _valueFormatterService = valueFormatterService;
            // Only the inner Value is kept, and a null aggregatedValue gives a null _value instead
            // of an exception.
            _value = aggregatedValue?.Value;
            _objectType = objectType;
            _fieldDefinition = fieldDefinition;
        }

        public T GetValue<T>()
        {
            // Conversion to T is delegated to DataObjectValueConverter, which gets the field
            // definition along with the raw value.
            return DataObjectValueConverter.UnwrapValue<T>(_value, _fieldDefinition);
        }

        public string FormatValue(CoreAggregatedValueFormatOptions formatOptions = null)
        {
            // The value to format is read through CoreObjectValueAccessors with its Null default
            // instead of from _value directly. Null options mean Default: no placeholder, no zero
            // suppression and no custom unit.
            var aggregatedValue = CoreObjectValueAccessors.GetAggregatedValue(this, CoreObjectValueAccessors.CoreObjectValueDefaults.Null);

            return FormatValue(aggregatedValue, _fieldDefinition, formatOptions ?? CoreAggregatedValueFormatOptions.Default);
        }

        /// <summary>
        /// Lets derived classes format any value with this instance's formatter service and object
        /// type while choosing the field definition.
        /// </summary>
        protected string FormatValue(object value, IFieldDefinition fieldDefinition, CoreAggregatedValueFormatOptions formatOptions)
        {
            return FormatValue(_valueFormatterService, value, _objectType, fieldDefinition, formatOptions);
        }

        /// <summary>
        /// This method is static so that CoreCustomGroupedAggregation can apply the same rules
        /// without holding a CoreAggregatedValue. The checks run in order, and the first two can
        /// return early.
        /// </summary>
        internal static string FormatValue(IValueFormatterService valueFormatterService,
                                           object value,
                                           ObjectType objectType,
                                           IFieldDefinition fieldDefinition,
                                           CoreAggregatedValueFormatOptions formatOptions)
        {
            if (value == null)
            {
                // A null value never reaches the formatter service; with no placeholder configured
                // the result is an empty string.
                return formatOptions.MissingValuePlaceholder ?? string.Empty;
            }

            // Only int, float, double and decimal zeros count here. With the option set, 0.0 as a
            // double returns an empty string, while 0L as a long still goes to the formatter
            // service.
            var formatZeroValueToEmpty = formatOptions.FormatZeroValueToEmpty &&
                                         (value is int intValue && intValue == 0 ||
                                          value is float floatValue && floatValue == 0 ||
                                          value is double doubleValue && doubleValue == 0 ||
                                          value is decimal decimalValue && decimalValue == decimal.Zero);
            if (formatZeroValueToEmpty)
            {
                return string.Empty;
            }

            // The int becomes a string only when all of these hold: the field is of type
            // Suggestions, and its delegating field has possible values and is of type Text. For
            // example, 3 becomes "3".
            if (value is int && fieldDefinition?.DelegatingFieldDefinition?.PossibleValues != null && fieldDefinition.FieldType == FieldType.Suggestions)
            {
                if (fieldDefinition.DelegatingFieldDefinition.FieldType == FieldType.Text)
                {
                    // convert values of enums with text delegating fields to strings as "Keys" are expected below
                    value = value.ToString();
                }
            }

            // When there is a delegating field definition, formatting uses it instead of the
            // Suggestions field itself.
            var fieldDefinitionToUse = fieldDefinition?.DelegatingFieldDefinition ?? fieldDefinition;
            var customUnit = formatOptions.CustomUnit;
            // A null, empty or whitespace-only custom unit is ignored; otherwise the formatter
            // gets a MutableFieldDefinition built from the chosen definition, with the unit
            // replaced.
            if (!string.IsNullOrWhiteSpace(customUnit))
            {
                fieldDefinitionToUse = new MutableFieldDefinition(fieldDefinitionToUse) { Unit = customUnit };
            }

            // The third argument is always null here, and the nested ValueFormatOptions, which may
            // be null, is passed through as is.
            return valueFormatterService.Format(value, fieldDefinitionToUse, null, objectType, formatOptions.ValueFormatOptions);
        }
    }

    /// <summary>
    /// Properties have private setters, so from outside they are set only through the nested
    /// Builder.
    /// </summary>
    public class CoreAggregatedValueFormatOptions
    {
        public class Builder
        {
            /// <summary>
            /// Each builder owns one options instance that every With method changes and that Build
            /// returns. A With call made after Build therefore changes options already handed out.
            /// </summary>
            private readonly CoreAggregatedValueFormatOptions _formatOptions = new CoreAggregatedValueFormatOptions();

            public Builder WithValueFormatOptions(ValueFormatOptions valueFormatOptions)
            {
                _formatOptions.ValueFormatOptions = valueFormatOptions;
                return this;
            }

            public Builder WithMissingValuePlaceholder(string missingValuePlaceholder)
            {
                _formatOptions.MissingValuePlaceholder = missingValuePlaceholder;
                return this;
            }

            public Builder FormatZeroValueToEmpty()
            {
                _formatOptions.FormatZeroValueToEmpty = true;
                return this;
            }

            public Builder WithCustomUnit(string customUnit)
            {
                _formatOptions.CustomUnit = customUnit;
                return this;
            }

            public CoreAggregatedValueFormatOptions Build() => _formatOptions;
        }

        /// <summary>
        /// A shared instance with every property at its default: null ValueFormatOptions, null
        /// placeholder, no zero suppression and no custom unit. Format calls that receive null
        /// options use it.
        /// </summary>
        public static CoreAggregatedValueFormatOptions Default { get; } = new CoreAggregatedValueFormatOptions();

        public ValueFormatOptions ValueFormatOptions { get; private set; }

        public string MissingValuePlaceholder { get; private set; }

        public bool FormatZeroValueToEmpty { get; private set; }

        public string CustomUnit { get; private set; }
    }

    /// <summary>
    /// Presents a grouped aggregation whose groups come from an ordered list of
    /// AggregationGroupDefinition entries; the i-th value in the GroupedValueList belongs to the
    /// i-th definition.
    /// </summary>
    public class CoreCustomGroupedAggregation : ICoreGroupedAggregation
    {
        private readonly IValueFormatterService _valueFormatterService;
        private readonly GroupedValueList _groupedValueList;
        private readonly IReadOnlyList<AggregationGroupDefinition> _aggregationGroups;
        private readonly IFieldDefinition _groupFieldDefinition;
        private readonly ObjectType _objectType;

        public AggregationFunction Function { get; }

        public IFieldDefinition ValueFieldDefinition { get; }

        public CoreCustomGroupedAggregation(IValueFormatterService valueFormatterService,
                                            GroupedValueList groupedValueList,
                                            AggregationFunction function,
                                            IReadOnlyList<AggregationGroupDefinition> aggregationGroups,
                                            ObjectType objectType,
                                            IFieldDefinition valueFieldDefinition)
        {
            _valueFormatterService = valueFormatterService;
            _groupedValueList = groupedValueList;
            _aggregationGroups = aggregationGroups;
            Function = function;
            _objectType = objectType;
            ValueFieldDefinition = valueFieldDefinition;
            // Groups have no real field, so this creates a text field definition with a fixed name
            // and hands it to every group value produced.
            _groupFieldDefinition = new FieldDefinition((FieldName)"DORVALIN_CUSTOM_GROUP",
                                                        FieldType.Text);
        }

        public IReadOnlyList<ICoreGroupedAggregatedValue> GetGroups(CoreGroupedAggregationListingOptions options = CoreGroupedAggregationListingOptions.None)
        {
            // Any missing input, or a count mismatch between values and group definitions, gives
            // an empty array instead of a partial pairing; for example, 3 values and 2 definitions
            // return no groups.
            if (ValueFieldDefinition == null ||
                _groupedValueList?.Values == null ||
                _aggregationGroups == null ||
                _groupedValueList.Values.Count != _aggregationGroups.Count)
            {
                return new CoreGroupedAggregatedValue[] { };
            }

            // CreateItem returns null for groups the options filter out, and NotNull drops them.
            // With values 5, 0 and null and both ignore flags set, only the group for 5 remains.
            return Enumerable.Range(0, _groupedValueList.Values.Count)
                .Select(index =>
                {
                    return CreateItem(_groupedValueList.Values[index], _aggregationGroups[index], options);
                })
                .NotNull()
                .ToArray();
        }

        private ICoreGroupedAggregatedValue CreateItem(GroupedValue groupedValue,
                                                       AggregationGroupDefinition aggregationGroup,
                                                       CoreGroupedAggregationListingOptions options)
        {
            // Null values are kept unless IgnoreGroupsWithNullValues is set.
            if (groupedValue.Value == null && options.HasFlag(CoreGroupedAggregationListingOptions.IgnoreGroupsWithNullValues))
            {
                return null;
            }

            // Unlike the shared formatting path, a long zero also counts here, so a 0L group is
            // dropped when IgnoreGroupsWithZeroValues is set.
            var zeroValue = groupedValue.Value is int intValue && intValue == 0 ||
                            groupedValue.Value is long longValue && longValue == 0 ||
                            groupedValue.Value is float floatValue && floatValue == 0 ||
                            groupedValue.Value is double doubleValue && doubleValue == 0 ||
                            groupedValue.Value is decimal decimalValue && decimalValue == decimal.Zero;
            var ignoreZeroValues = options.HasFlag(CoreGroupedAggregationListingOptions.IgnoreGroupsWithZeroValues) && zeroValue;
            if (ignoreZeroValues)
            {
                return null;
            }

            // The group definition's Label replaces the key of the incoming grouped value, and its
            // Where and Color are passed on to the resulting CoreGroupedAggregatedValue.
            var groupedAggregatedValue = new GroupedValue(aggregationGroup.Label, groupedValue.Value);
            return new CoreGroupedAggregatedValue(_valueFormatterService, groupedAggregatedValue, _objectType, _groupFieldDefinition, ValueFieldDefinition, aggregationGroup.Where, aggregationGroup.Color);
        }

        /// <summary>
        /// Formats with ValueFieldDefinition, not the synthetic group field, and uses the same
        /// rules as CoreAggregatedValue.
        /// </summary>
        public string FormatValue(object value, CoreAggregatedValueFormatOptions formatOptions = null)
        {
            return CoreAggregatedValue.FormatValue(_valueFormatterService, value, _objectType, ValueFieldDefinition, formatOptions ?? CoreAggregatedValueFormatOptions.Default);
        }
    }
}
